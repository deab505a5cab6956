/*
 * Writes downloaded mailbox items (mail, contacts, calendar entries and document files) to disk in
 * the output format chosen for a backup run. Some items become loose EML, vCard or ICS files;
 * others are handed to a writer object loaded by reflection from a DLL listed in SYSDLLPaths.xml.
 * The constructor reads that XML into m_objWriterDLLList, and CreateBackupFile must run next to
 * pick the format, load the matching writer into m_objFileWriterMgr and, for PST, record it in
 * m_UserNWriterObj under the output file name. Folders pass through writeFolder, which cleans
 * their paths and registers them in m_objAddedFolderList; the per-format item writers later find
 * folders by that cleaned path. WriteEmailEntry routes each item by format, and low disk space or
 * renamed output files are reported through eOnDriveFull and eFileNameChanged.
 */
using System;
using System.IO;
using Logger;
using TORTEZA.SysMessagingItems;
using System.Collections;
using TORTEZA.Writer;
using DataSourceCommon;
using DDay.iCal;
using DDay.iCal.Serialization.iCalendar;
using System.Text;
using GoogleMailDownloaderDataSource.Events;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using System.Data;
using System.Xml;
using System.Reflection;
using TORTEZA.Writer.SysWriterCommon;
using GoogleMailDownloaderDataSource.Classes;

namespace GoogleMailDownloaderDataSource
{

    /// <summary>
    /// Holds mutable per-run state (current writer, registered folders, output file name and type),
    /// so one instance serves one backup run at a time; only the folder lookup and writer selection
    /// in the PST path, and a few path builds, are guarded by lockobj.
    /// </summary>
    public class FileWriterManager
    {
        /// <summary>
        /// Tag passed as the class argument to every ExceptionLogger call, so every log line from
        /// this type can be found by this text.
        /// </summary>
        private const string CLASS_NAME = "FileWriterManager";

        private Logger.ExceptionLogger m_objExceptionLogger = null;
        /// <summary>
        /// Cached once per instance; SaveSingleVCard replaces each of these characters with '_'
        /// before using a contact name as a file name.
        /// </summary>
        private char[] m_InvalidCharSet = Path.GetInvalidFileNameChars();
        /// <summary>
        /// The writer currently in use. Several methods reassign it from m_UserNWriterObj before
        /// calling AddItem, so whichever call set it last decides where the next item goes when no
        /// per-mailbox entry exists.
        /// </summary>
        private TORTEZA.Writer.IWriter m_objFileWriterMgr = null;

        /// <summary>
        /// Key is the cleaned folder path produced by writeFolder (slashes turned into backslashes,
        /// quotes stripped, other invalid characters replaced); value is the registered Folder.
        /// Item writers must clean their lookup key the same way or the lookup misses.
        /// </summary>
        public Hashtable m_objAddedFolderList = new Hashtable();

        /// <summary>
        /// Maps a writer catalog name to a DLL path relative to the assembly folder, as read from
        /// SYSDLLPaths.xml. CreateBackupFile looks up the names "Microsoft Outlook", "MBOX" and
        /// "MSG".
        /// </summary>
        public Hashtable m_objWriterDLLList = new Hashtable();

        /// <summary>
        /// Filled only by LoadTheReaderDLLFromXML from SYSReaderDLLPaths.xml, with the same
        /// name-to-DLL layout as the writer list.
        /// </summary>
        public Hashtable m_objReaderDLLList = new Hashtable();

        /// <summary>
        /// Maps an output file or mailbox name to the IWriter created for it in the PST branch of
        /// CreateBackupFile. Hashtable.Add throws on a repeated key, so a second PST setup under
        /// the same name fails inside CreateBackupFile's catch and returns false.
        /// </summary>
        public Hashtable m_UserNWriterObj = new Hashtable();

        /// <summary>
        /// Set by CreateBackupFile; also used as the mailbox name for contact and calendar folders
        /// and as the destination file stem for items created inside this class.
        /// </summary>
        private string m_strFileName = string.Empty;
        private string m_strDestinationPath = string.Empty;
        /// <summary>
        /// Stays UNKNOWN until CreateBackupFile runs; SaveSingleVCard and WriteCalenderEntry pass
        /// it on when they build their own write requests.
        /// </summary>
        private OUTPUT_MAILSTORE_TYPE m_strOutPutFileType = OUTPUT_MAILSTORE_TYPE.UNKNOWN;

        /// <summary>
        /// For write operation on shared object 
        /// </summary>
        private object lockobj = new object();
        /// <summary>
        /// String form of the output type set by CreateBackupFile; writeFolder calls the writer's
        /// AddFolder only when this is non-empty and is not MBOX, EML or MSG.
        /// </summary>
        internal string f_WriterType = string.Empty;
        /// <summary>
        /// Date filter values copied from the backup request when its IsFilter flag is set;
        /// otherwise both dates keep DateTime.MaxValue.
        /// </summary>
        private bool m_IsDateFilter = false;
        private DateTime m_ToDate = DateTime.MaxValue;
        private DateTime m_FromDate = DateTime.MaxValue;
        /// <summary>
        /// Full path of the TORTEZATemp folder next to the executing assembly, created by the
        /// constructor and passed to the demo constraint helper as its working folder.
        /// </summary>
        private string m_TempPath = String.Empty;

        /// <summary>
        /// Static, so the counter is shared by every instance in the process;
        /// CreateNewPathForFileAlreadyExistFile appends it to colliding file names and then
        /// increments it.
        /// </summary>
        private static Int32 CountMaintainer = 0;

        /// <summary>
        /// Exposes the shared counter; setting it changes the suffix the next colliding contact
        /// file will receive.
        /// </summary>
        public static int CurrentUserID
        {
            get { return CountMaintainer; }
            set { CountMaintainer = value; }
        }

        /// <summary>
        /// variables used for demo version
        /// </summary>
        public bool m_IsDemoVersion = false;

        /// <summary>
        /// Delegates used for loggin
        /// </summary>
        public delegate void FileNameChanged(ExportFileInfo p_ExortFileInfoObj);
        /// <summary>
        /// Raised with the old and new names when GetShortFilePathIfExceedsLongPath shortens an
        /// output path, and forwarded when a loaded writer reports a renamed export file.
        /// </summary>
        public event FileNameChanged eFileNameChanged = null;

        public delegate void OnDriveFull();
        /// <summary>
        /// Raised when a write fails and the target drive has under 10 MiB free, or when a loaded
        /// writer reports a full drive while its DiskFullContinue flag is still set.
        /// </summary>
        public event OnDriveFull eOnDriveFull = null;

        private int m_Index = 0;
        /// <summary>
        /// Sets up the logger, reads the writer catalog and makes sure the TORTEZATemp folder
        /// exists beside the assembly. A missing or malformed catalog is only logged, so
        /// CreateBackupFile will later return false for the PST, MBOX and MSG formats.
        /// </summary>
        public FileWriterManager()
            : base()
        {
            try
            {
                m_objExceptionLogger = new ExceptionLogger(CLASS_NAME);

                // Both outcomes are written through LogError; the success message is informational
                // despite the method name.
                if (!LoadTheWriterDLLFromXML())
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, CLASS_NAME, "--->Unable To Load The DLL\n");
                }
                else
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, CLASS_NAME, "--->Success To Load The DLL\n");
                }

                // Folder of the running assembly, so the temp folder is found the same way
                // regardless of the process's current directory.
                String applicationWorkingFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                String tempFolderPath = Path.Combine(applicationWorkingFolder, "TORTEZATemp");
                m_TempPath = tempFolderPath;
                if (!Directory.Exists(tempFolderPath))
                {
                    Directory.CreateDirectory(tempFolderPath);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, CLASS_NAME, ex);
            }
        }

        /// <summary>
        /// Writes one contact fetched through the OAuth path. The contact folder is registered once
        /// under "\\Contact\&lt;last segment of p_destpath&gt;". In PST mode the contact goes to
        /// the writer for mailbox m_strFileName and its temporary vCard is deleted afterwards. In
        /// every other mode the existing vCard file is copied to
        /// p_destpath\&lt;mailbox&gt;\Contacts\&lt;name&gt;.vcf. Errors are logged and give false.
        /// </summary>
        public bool WriteConatctByoauth(ContactItem p_Conatct, OUTPUT_MAILSTORE_TYPE p_BckType, string p_destpath)
        {

            string strFolderPath = "";
            Folder objFolderAdded = null;
            bool returnResult = false;
            try
            {
                // Path.GetFileName on a folder path yields its last segment, for example
                // "D:\Out\alice" gives "alice"; a path ending in a separator yields an empty
                // string.
                string foldername = Path.GetFileName(p_destpath);

                objFolderAdded = new Folder();
                objFolderAdded.m_FolderType = FolderType.Contacts;
                objFolderAdded.m_folderPath = "Contact";
                objFolderAdded.m_strFolderName = "Contact";

                // Example: a destination of "D:\Out\alice" gives the folder path
                // "\\Contact\alice", which is also the key checked in m_objAddedFolderList.
                objFolderAdded.m_folderPath = @"\\Contact\" + foldername;
                objFolderAdded.m_strFolderName = foldername;
                objFolderAdded.m_strMailboxName = m_strFileName;
                strFolderPath = objFolderAdded.m_folderPath;
                

                // A second contact for the same folder reuses the registered Folder, so its stored
                // mailbox name and type are used rather than the fresh object built above.
                if (m_objAddedFolderList.ContainsKey(strFolderPath))
                {
                    objFolderAdded = (Folder)m_objAddedFolderList[strFolderPath];
                    objFolderAdded.m_folderPath = strFolderPath;

                }
                else
                {
                    // writeFolder clones and registers the folder; for the PST writer type it also
                    // creates the folder in the output store before any contact is added to it.
                    this.writeFolder(objFolderAdded);
                }
                if (OUTPUT_MAILSTORE_TYPE.PST == p_BckType) 
                {
                    CreateParams objCreateParams = new CreateParams();
                    objCreateParams.objGenericMsgItem = p_Conatct;
                    objCreateParams.DestinationFolderPath = strFolderPath;
                    objCreateParams.objGenericMsgItem.m_objIPMClassType = IPMClassType.IPMContact;
                    // Selects the writer created for this mailbox name; if none was registered,
                    // the last assigned m_objFileWriterMgr is used.
                    if (m_UserNWriterObj.ContainsKey(objFolderAdded.m_strMailboxName))
                        m_objFileWriterMgr = (IWriter)m_UserNWriterObj[objFolderAdded.m_strMailboxName];
                    returnResult = m_objFileWriterMgr.AddItem(objFolderAdded, objCreateParams);
                    // The vCard on disk is a temporary file once the writer has the item, so it is
                    // removed whether AddItem succeeded or not.
                    if (File.Exists(p_Conatct.VCardPath)) File.Delete(p_Conatct.VCardPath);
                }
                else {
                        string vapath = p_Conatct.VCardPath;
                        string mbname = objFolderAdded.m_strMailboxName;
                        // The chosen file name is written back into the contact: Email1Address if
                        // present, otherwise FirstName, otherwise "nosubject".
                        if (string.IsNullOrEmpty(p_Conatct.Email1Address))
                        {
                            if (string.IsNullOrEmpty(p_Conatct.FirstName))
                                p_Conatct.Email1Address = "nosubject";
                            else
                                p_Conatct.Email1Address = p_Conatct.FirstName;
                        }
                    // Path.Combine with three parts, e.g. "D:\Out\alice" + "bob" + "Contacts"
                    // gives "D:\Out\alice\bob\Contacts".
                    string contactspath = Path.Combine(p_destpath, mbname, "Contacts");
                    if (!Directory.Exists(contactspath))
                    {
                        Directory.CreateDirectory(contactspath);
                    }
                        string destpath1 =  Path.Combine(contactspath, p_Conatct.Email1Address + ".vcf");
                        // getNewFileSequence turns "x.vcf" into "x(1).vcf", "x(2).vcf" and so on
                        // until the name is free, so earlier contacts with the same address are
                        // kept.
                        destpath1 = getNewFileSequence(destpath1);

                        // Without a source vCard path nothing is copied and the method returns
                        // false.
                        if (!string.IsNullOrEmpty(vapath))
                        {
                            File.Copy(vapath, destpath1);
                            returnResult = true;
                        }
                }

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteConatctByoauth", ex);
            }
            return returnResult;
        }

        /// <summary>
        /// Moves an already downloaded document into p_Destpath, numbering the name on collision.
        /// File.Move removes the source file; any exception is swallowed and reported only as
        /// false.
        /// </summary>
        public bool WriteDocByOauth(DocumentItem p_DocItem, string p_Destpath)
        {
            bool retRes = false;
            try
            {
                // The name is joined with a literal backslash, so p_Destpath is expected without a
                // trailing separator.
                string destpath1 = p_Destpath + "\\" + p_DocItem.FileName;
                destpath1 = getNewFileSequence(destpath1);
                File.Move(p_DocItem.FilePath, destpath1);
                retRes = true;
            }
            catch (Exception)
            {
                retRes = false;
            }
            return retRes;
        }

        /// <summary>
        /// Write Th Contact In vCard or Vcf Formate
        /// </summary>
        /// <param name="p_objOnWriteContactEntry"></param>
        /// <returns></returns>
        public bool WriteContactEntry(OnWriteContactEntry p_objOnWriteContactEntry)
        {
            // Text of the card for the current row; it is built line by line, saved after the row
            // and reset at the bottom of the loop, so each row produces its own file.
            string vCardData = "";
            string strName = "";
            // ProgessCount counts processed rows; prgs holds the resulting percentage.
            Int32 ProgessCount = 0;
            Int32 prgs = 0;

            // Each row is one contact; columns are read by the fixed names used below, and the
            // DataRow indexer throws for a column name the table lacks.
            System.Data.DataTable contactEntryData = p_objOnWriteContactEntry.CONTACT_ENTRY_DATA;
            string destinationFilePath = p_objOnWriteContactEntry.DESTINATION_PATH;

            // Runs before the validity check; a null or empty destination skips directory
            // creation.
            if (!string.IsNullOrEmpty(destinationFilePath) && Directory.Exists(destinationFilePath) == false)
                Directory.CreateDirectory(destinationFilePath);

            // A null table or an empty destination logs and returns false; past this point the
            // method returns true even when individual rows fail.
            if (contactEntryData == null || destinationFilePath == string.Empty)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteContactEntry()", "The Destination Path Is Empty");
                return false;
            }

            try
            {
                // For every row: build a vCard 2.1 text, save it as one .vcf via SaveSingleVCard,
                // and in PST mode remove the destination folder again once the card has been
                // handed to the writer.
                foreach (DataRow dr in contactEntryData.Rows)
                {
                    strName = "";

                    {
                        // Any exception while building the card, such as a missing column, ends
                        // the card early; the text gathered so far is still saved below.
                        try
                        {
                            // vCard 2.1 header; every following property is appended on a new line
                            // with Environment.NewLine.
                            vCardData += "BEGIN:VCARD";
                            vCardData += Environment.NewLine + "VERSION:2.1";

                            if (dr["Last Name"].ToString() != "" || dr["First Name"].ToString() != "" || dr["Middle Name"].ToString() != "")
                            {
                                // N property components are Last;First;Middle, with ;Title
                                // appended when present, e.g. "Doe;Jane;Q;Dr". TrimEnd('\0') drops
                                // trailing NUL characters left in the source values.
                                var nameString = dr["Last Name"].ToString().TrimEnd('\0') + ";" + dr["First Name"].ToString().TrimEnd('\0') + ";" + dr["Middle Name"].ToString().TrimEnd('\0');
                                if (dr["Title"].ToString() != "")
                                    nameString = nameString + ";" + dr["Title"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "N;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + nameString;
                            }
                            // The display name becomes the file name unless an e-mail address is
                            // found later, which takes precedence.
                            if (dr["Name"].ToString() != "")
                            {
                                // GetString(GetBytes(...)) round-trips the text through UTF-16,
                                // which returns well-formed text unchanged.
                                UnicodeEncoding unicoder1 = new UnicodeEncoding();
                                var unicodestringechara1 = dr["Name"].ToString().TrimEnd('\0');
                                strName = unicodestringechara1;
                                vCardData += Environment.NewLine + "FN;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicoder1.GetString(unicoder1.GetBytes(unicodestringechara1));
                            }
                            if (dr["Gender"].ToString() != "")
                            {
                                var unicodestringecharag = dr["Gender"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-WAB-GENDER:" + unicodestringecharag;
                            }
                            // ORG holds Company, followed by ;Department when one is set, e.g.
                            // "Acme;Sales".
                            if (dr["Company"].ToString() != "")
                            {
                                var unicodestringechara4 = dr["Company"].ToString().TrimEnd('\0');
                                var strorg = unicodestringechara4;
                                if (dr["Department"].ToString() != "")
                                    strorg = strorg + ";" + dr["Department"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "ORG;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + strorg;
                            }
                            if (dr["Job Title"].ToString() != "")
                            {
                                var unicodestringechara5 = dr["Job Title"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TITLE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodestringechara5;
                            }
                            // Each filled phone column becomes one TEL line whose type parameters
                            // (WORK, HOME, CELL, FAX, PAGER and so on) are fixed per column.
                            if (dr["Business Phone"].ToString() != "")
                            {
                                var unicodestringechara6 = dr["Business Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;WORK;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodestringechara6;
                            }
                            if (dr["Home Phone"].ToString() != "")
                            {
                                var unicodestringechar7 = dr["Home Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;HOME;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodestringechar7;
                            }
                            if (dr["Home Fax"].ToString() != "")
                            {
                                var unnicodeureString = dr["Home Fax"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;HOME;FAX;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unnicodeureString;
                            }
                            if (dr["Mobile Phone"].ToString() != "")
                            {
                                var unicodeString = dr["Mobile Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;CELL;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Business Fax"].ToString() != "")
                            {
                                var unicodeString = dr["Business Fax"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;WORK;FAX;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Pager"].ToString() != "")
                            {
                                var unicodeString = dr["Pager"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;PAGER;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Other Phone"].ToString() != "")
                            {
                                var unicodeString = dr["Other Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Other Fax"].ToString() != "")
                            {
                                var unicodeString = dr["Other Fax"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;FAX;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            // Assistant, callback, radio and TTY/TDD numbers use X-MS-TEL
                            // extension lines rather than standard TEL types.
                            if (dr["Assistant Phone"].ToString() != "")
                            {
                                var unicodeString = dr["Assistant Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-TEL;VOICE;ASSISTANT;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Callback Phone"].ToString() != "")
                            {
                                var unicodeString = dr["Callback Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-TEL;VOICE;CALLBACK;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Car Phone"].ToString() != "")
                            {
                                var unicodeString = dr["Car Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;CAR;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["ISDN Phone"].ToString() != "")
                            {
                                var unicodeString = dr["ISDN Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;ISDN;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Primary Phone"].ToString() != "")
                            {
                                var unicodeString = dr["Primary Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "TEL;PREF;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Radio Phone"].ToString() != "")
                            {
                                var unicodeString = dr["Radio Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-TEL;VOICE;RADIO;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["TTY_TDD Phone"].ToString() != "")
                            {
                                var unicodeString = dr["TTY_TDD Phone"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-TEL;TTYTDD;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            // ADR components are POBox;;Street;City;State;Postal;Country with the
                            // extended-address slot left empty. The home line is emitted when
                            // POBox, Street, City, Country/Region or Postal Code is filled; State
                            // alone does not trigger it.
                            if (dr["Home POBox"].ToString() != "" || dr["Home Street"].ToString() != "" || dr["Home City"].ToString() != "" || dr["Home Country/Region"].ToString() != "" || dr["Home Postal Code"].ToString() != "")
                            {
                                var strHomeAddr = dr["Home POBox"].ToString().TrimEnd('\0') + ";;" + dr["Home Street"].ToString().TrimEnd('\0') + ";" + dr["Home City"].ToString().TrimEnd('\0') + ";" + dr["Home State"].ToString().TrimEnd('\0') + ";" + dr["Home Postal Code"].ToString().TrimEnd('\0') + ";" + dr["Home Country/Region"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "ADR;HOME;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + strHomeAddr;
                            }
                            // For the business address the trigger fields are POBox, Street, City,
                            // State and Postal Code; the line is marked WORK;PREF, and errors
                            // while building it are ignored so the rest of the card continues.
                            if (dr["Business POBox"].ToString() != "" || dr["Business Street"].ToString() != "" || dr["Business City"].ToString() != "" || dr["Business State"].ToString() != "" || dr["Business Postal Code"].ToString() != "")
                            {
                                try
                                {
                                    var strBusAddr = dr["Business POBox"].ToString().TrimEnd('\0') + ";;" + dr["Business Street"].ToString().TrimEnd('\0') + ";" + dr["Business City"].ToString().TrimEnd('\0') + ";" + dr["Business State"].ToString().TrimEnd('\0') + ";" + dr["Business Postal Code"].ToString().TrimEnd('\0')+ ";" + dr["Business Country/Region"].ToString().TrimEnd('\0');
                                    vCardData += Environment.NewLine + "ADR;WORK;PREF;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + strBusAddr;
                                }
                                catch (Exception e1) { }
                            }
                            // The "Other" address is written as ADR;POSTAL using the same
                            // component order as the home address.
                            if (dr["Other POBox"].ToString() != "" || dr["Other Street"].ToString() != "" || dr["Other City"].ToString() != "" || dr["Other Country/Region"].ToString() != "" || dr["Other Postal Code"].ToString() != "")
                            {
                                var strOtherAddr = dr["Other POBox"].ToString().TrimEnd('\0') + ";;" + dr["Other Street"].ToString().TrimEnd('\0') + ";" + dr["Other City"].ToString().TrimEnd('\0') + ";" + dr["Other State"].ToString().TrimEnd('\0') + ";" + dr["Other Postal Code"].ToString().TrimEnd('\0') + ";" + dr["Other Country/Region"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "ADR;POSTAL;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + strOtherAddr;
                            }
                            // Web pages become URL lines typed HOME or WORK.
                            if (dr["Personal Web Page"].ToString() != "")
                            {
                                var unicodeString = dr["Personal Web Page"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "URL;HOME;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Business Web Page"].ToString() != "")
                            {
                                var unicodeString = dr["Business Web Page"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "URL;WORK;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            // The primary address is marked PREF, and the raw column value, not
                            // the trimmed one, becomes the file name.
                            if (dr["E-mail Address"].ToString() != "")
                            {
                                var unicodeString = dr["E-mail Address"].ToString().TrimEnd('\0');
                                strName = dr["E-mail Address"].ToString();
                                vCardData += Environment.NewLine + "EMAIL;PREF;INTERNET;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            // The column is split on ';' and each entry different from the primary
                            // address gets its own EMAIL line; the whole unsplit text is then
                            // added as one more line. Example: primary "a@x" and "a@x;b@y" give
                            // lines "b@y" and "a@x;b@y".
                            if (dr["Alternate Emails"].ToString() != "")
                            {
                                var unicodeString = dr["Alternate Emails"].ToString().TrimEnd('\0');
                                var emailids = unicodeString.Split(';');
                                for (int i = 0; i < emailids.Length; i++)
                                {
                                    if (emailids[i] != dr["E-mail Address"].ToString())
                                        vCardData += Environment.NewLine + "EMAIL;INTERNET;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + emailids[i].TrimEnd('\0');
                                }
                                vCardData += Environment.NewLine + "EMAIL;INTERNET;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            // IM and relationship fields use X-MS-* lines declaring only CHARSET,
                            // with no quoted-printable parameter.
                            if (dr["IM Address"].ToString() != "")
                            {
                                var unicodeString = dr["IM Address"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-IMADDRESS;CHARSET=utf-8:" + unicodeString;
                            }
                            // Each filled relationship column (spouse, relatives, manager, friend,
                            // assistant and so on) adds one X-MS-* line with the same upper-cased
                            // name.
                            if (dr["spouse"].ToString() != "")
                            {
                                var unicodeString = dr["Spouse"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-SPOUSE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["sister"].ToString() != "")
                            {
                                var unicodeString = dr["sister"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-SISTER;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["relative"].ToString() != "")
                            {
                                var unicodeString = dr["relative"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-RELATIVE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["referred-by"].ToString() != "")
                            {
                                var unicodeString = dr["referred-by"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-REFERRED-BY;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["partner"].ToString() != "")
                            {
                                var unicodeString = dr["partner"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-PARTNER;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["parent"].ToString() != "")
                            {
                                var unicodeString = dr["parent"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-PARENT;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["mother"].ToString() != "")
                            {
                                var unicodeString = dr["mother"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-MOTHER;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["manager"].ToString() != "")
                            {
                                var unicodeString = dr["manager"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-MANAGER;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["friend"].ToString() != "")
                            {
                                var unicodeString = dr["friend"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-FRIEND;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["father"].ToString() != "")
                            {
                                var unicodeString = dr["father"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-FATHER;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["domestic-partner"].ToString() != "")
                            {
                                var unicodeString = dr["domestic-partner"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-DOMESTIC-PARTNER;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Children"].ToString() != "")
                            {
                                var unicodeString = dr["Children"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-CHILDREN;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["brother"].ToString() != "")
                            {
                                var unicodeString = dr["brother"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-BROTHER;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["assistant"].ToString() != "")
                            {
                                var unicodeString = dr["assistant"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "X-MS-ASSISTANT;CHARSET=utf-8:" + unicodeString;
                            }
                            // BDAY is written as year-month-day with the month padded to two
                            // digits and the day not padded, e.g. 5 March 1990 gives "1990-03-5".
                            // A value that Convert.ToDateTime cannot parse is logged and the line
                            // is left out.
                            if (dr["Birthday"].ToString() != "")
                            {
                                try
                                {
                                    DateTime ab = System.Convert.ToDateTime(dr["Birthday"]);
                                    vCardData += Environment.NewLine + "BDAY:" + ab.Year + "-" + ((ab.Month.ToString().Length == 2) ? "" + ab.Month : "0" + ab.Month) + "-" + ab.Day;
                                }
                                catch (Exception ex1)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "WriteContactEntry()", "--->Unable To Load The DLL\n");
                                }
                            }
                            // The anniversary uses the same date layout and failure handling as
                            // the birthday, under X-MS-ANNIVERSARY.
                            if (dr["Anniversary"].ToString() != "")
                            {
                                try
                                {
                                    DateTime ab = System.Convert.ToDateTime(dr["Anniversary"]);
                                    vCardData += Environment.NewLine + "X-MS-ANNIVERSARY:" + ab.Year + "-" + ((ab.Month.ToString().Length == 2) ? "" + ab.Month : "0" + ab.Month) + "-" + ab.Day;
                                }
                                catch (Exception ex1)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "WriteContactEntry()", "--->Unable To Load The DLL\n");
                                }
                            }
                            // Both CRLF and bare LF become spaces so the NOTE value stays on a
                            // single vCard line.
                            if (dr["Notes"].ToString() != "")
                            {
                                var unicodeString = dr["Notes"].ToString().TrimEnd('\0');
                                unicodeString = unicodeString.Replace(Environment.NewLine, " ");
                                unicodeString = unicodeString.Replace("\n", " ");
                                vCardData += Environment.NewLine + "NOTE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }
                            if (dr["Nickname"].ToString() != "")
                            {
                                var unicodeString = dr["Nickname"].ToString().TrimEnd('\0');
                                vCardData += Environment.NewLine + "NICKNAME;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + unicodeString;
                            }

                            ProgessCount++;
                            // Integer percentage of rows processed, e.g. the third of eight rows
                            // gives 300 / 8 = 37.
                            prgs = ((ProgessCount * 100) / contactEntryData.Rows.Count);
                            /*Image Fields*/
                            if (dr["ImageByteArray"].ToString() != "")
                            {
                                    var unicodeString = dr["ImageByteArray"].ToString().TrimEnd('\0');
                                    vCardData += Environment.NewLine + "PHOTO;TYPE=JPEG;ENCODING=BASE64:" + Environment.NewLine + unicodeString + Environment.NewLine;
                                    vCardData += Environment.NewLine + "PHOTO;ENCODING=BASE64;TYPE=JPEG:" + Environment.NewLine + unicodeString + Environment.NewLine;
                            }
                            /*End of Image Fields*/
                            vCardData += Environment.NewLine + "END:VCARD";
                            vCardData += Environment.NewLine;//Extra
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                string fname = "";
                                string emailids = "";
                                if (dr["Name"] != null)
                                    fname = dr["Name"].ToString();
                                if (dr["E-mail Address"] != null)
                                    emailids = dr["E-mail Address"].ToString();
                            }
                            catch (Exception Ee2)
                            {
                                m_objExceptionLogger.LogError(CLASS_NAME, "WriteContactEntry()", ex);
                            }
                        }
                        // Rows without a display name or e-mail address are saved as
                        // UnknownName.vcf, with collisions renamed by SaveSingleVCard.
                        if (string.IsNullOrEmpty(strName))
                        {
                            strName = "UnknownName";
                        }
                        // Recreated for every row because the PST branch below deletes this folder
                        // after each card.
                        Directory.CreateDirectory(destinationFilePath);
                        // Sanitizes the name, writes the file and, when the run's output type is
                        // PST, passes it on to the PST writer.
                        SaveSingleVCard(destinationFilePath, vCardData, strName);

                        // In PST mode the .vcf files are only intermediate, so the whole
                        // destination folder is deleted once the card has been handed over.
                        if (p_objOnWriteContactEntry.IsPSt)
                        {
                            try
                            {
                                // File.Exists is false for a directory, so for a folder path the
                                // Directory.Delete branch is the one that acts.
                                if (File.Exists(destinationFilePath))
                                {
                                    File.Delete(destinationFilePath);
                                }

                                if (Directory.Exists(destinationFilePath))
                                {
                                    Directory.Delete(destinationFilePath, true);
                                }
                            }
                            catch (Exception ex)
                            {
                                m_objExceptionLogger.LogError(CLASS_NAME, "WriteContactEntry()", ex);
                            }
                        }
                        // Cleared so the next row starts a new card instead of appending to this
                        // one.
                        vCardData = "";
                    }
                }
            }
            catch (Exception ex)
            {
                // Free space is measured on the destination's drive; dividing by 1048576 gives
                // whole MiB, e.g. 9.5 MiB free becomes 9, which is under 10 and raises
                // eOnDriveFull.
                string MemPath = Path.GetPathRoot(destinationFilePath);
                DriveInfo f_objMemory = new DriveInfo(MemPath);
                float fd = f_objMemory.AvailableFreeSpace / 1048576;
                if (fd < 10)
                {
                    if (eOnDriveFull != null)
                        eOnDriveFull.Invoke();
                }
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteContactEntry()", ex);

            }
            // Reached whether or not rows failed, so callers get true for any run that passed the
            // initial checks.
            prgs = 100;
            return true;
        }

        /// <summary>
        /// Save Single Item as Single vCard
        /// </summary>
        /// <param name="strDestination"></param>
        /// <param name="data"></param>
        /// <param name="sEmail"></param>
        /// <returns></returns>
        private bool SaveSingleVCard(string strDestination, string data, string sEmail)
        {
            // Saves one card's text as <name>.vcf in strDestination and, for a PST run, imports
            // the file through WriteEmailEntry as a contact in the "Contacts" folder. It returns
            // false only when an exception occurs, after checking free disk space.
            int i = 0;
            ContactItem contactItem = new ContactItem();
            Folder contactItemFolder = new Folder();
            try
            {
                contactItemFolder.m_FolderType = FolderType.Contacts;
                contactItemFolder.m_folderPath = "Contacts";
                contactItemFolder.m_strFolderName = "Contacts";
                contactItemFolder.m_strMailboxName = m_strFileName;

                // Every character from Path.GetInvalidFileNameChars becomes '_', e.g. "a/b@c"
                // gives "a_b@c".
                foreach (char invalidPath in m_InvalidCharSet)
                {
                    sEmail = sEmail.Replace(invalidPath, '_');

                }
                // Names over 240 characters keep their first 10 characters plus "Trimmed_File",
                // e.g. a 250-character name starting "abcdefghij" becomes
                // "abcdefghijTrimmed_File.vcf".
                if (sEmail.Length > 240)
                {
                    sEmail = sEmail.Substring(0, 10) + "Trimmed_File";
                }
                strDestination = Path.Combine(strDestination, sEmail + ".vcf");
                // The helper returns true with a free path (renamed if needed) and false only when
                // it throws; in that case any existing file at the original path is deleted so the
                // write below replaces it.
                if (!CreateNewPathForFileAlreadyExistFile(ref strDestination))
                {
                    if (File.Exists(strDestination))
                    {
                        File.Delete(strDestination);
                    }
                }
                #region write to vcard
                // File.Create truncates an existing file; the bytes are written raw, so no UTF-8
                // byte order mark is added.
                FileStream fs = File.Create(strDestination);

                BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8);
                bw.Write(Encoding.UTF8.GetBytes(data));
                bw.Close();
                fs.Close();
                #endregion

                // Uses the run-wide output type from CreateBackupFile, not a parameter, so PST
                // import happens only after a PST backup has been set up.
                if (m_strOutPutFileType.Equals(OUTPUT_MAILSTORE_TYPE.PST))
                {
                    if (File.Exists(strDestination))
                    {
                        contactItem.VCardPath = strDestination;
                        contactItem.m_objIPMClassType = IPMClassType.IPMContact;
                        CreateParams objCreateParams = new CreateParams();
                        objCreateParams.DestinationFileNameWithoutExtension = m_strFileName;
                        objCreateParams.objGenericMsgItem = contactItem;
                        // The request carries m_strOutPutFileType so WriteEmailEntry routes it to
                        // WriteEntryAsPST, which finds the folder through SYS_FOLDER.m_folderPath.
                        OnWriteEmailEntry obwemail = new OnWriteEmailEntry(contactItem, m_strDestinationPath, m_strOutPutFileType);
                        obwemail.CREATE_PARAMS_FOR_SINGLE_ITEM = objCreateParams;
                        // Registers "Contacts" on first use only; later calls find it already in
                        // m_objAddedFolderList.
                        writeFolder(contactItemFolder);
                        obwemail.SYS_FOLDER = contactItemFolder;

                        WriteEmailEntry(obwemail);
                    }
                }
            }
            catch (Exception)
            {
                // Same free-space check as the other writers, measured on the root of the vCard's
                // target path.
                string MemPath = Path.GetPathRoot(strDestination);
                DriveInfo f_objMemory = new DriveInfo(MemPath);
                float fd = f_objMemory.AvailableFreeSpace / 1048576;
                if (fd < 10)
                {
                    if (eOnDriveFull != null)
                        eOnDriveFull.Invoke();
                }
                try
                {
                }
                catch (Exception ex1)
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, "SaveSingleVCard()", ex1);

                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a free path for a contact file. If the file exists, the shared CurrentUserID
        /// counter is appended and then incremented, e.g. "Doe.vcf" with counter 7 becomes
        /// "Doe7.vcf" and the counter moves to 8. If that name is taken too, the method recurses on
        /// the new name, so suffixes accumulate ("Doe78.vcf"). It returns false only on an
        /// exception.
        /// </summary>
        private static bool CreateNewPathForFileAlreadyExistFile(ref string p_strOldFilePath)
        {
            string f_strFolderPath = Path.GetDirectoryName(p_strOldFilePath);
            string f_strFileName = Path.GetFileName(p_strOldFilePath);
            int i = 0;
            try
            {

                if (File.Exists(p_strOldFilePath) == false)
                {
                    return true;
                }
                else
                {
                    string f_strFileWOExtension = System.IO.Path.GetFileNameWithoutExtension(f_strFileName);
                    string f_strExtension = System.IO.Path.GetExtension(f_strFileName);
                    f_strFileWOExtension = f_strFileWOExtension + CurrentUserID++ + f_strExtension;
                    // The folder and new name are joined with a literal backslash rather than
                    // Path.Combine.
                    f_strFolderPath = f_strFolderPath + "\\" + f_strFileWOExtension;
                    p_strOldFilePath = f_strFolderPath;
                    if (File.Exists(p_strOldFilePath) == false)
                    {
                        return true;
                    }
                    else
                    {
                        return CreateNewPathForFileAlreadyExistFile(ref p_strOldFilePath);
                    }
                }


            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Routes one item to the writer for its EML_FORMAT. PST and PST_FILE share one path; any
        /// other value leaves the result false. Exceptions from the writers are logged and returned
        /// as false.
        /// </summary>
        public bool WriteEmailEntry(OnWriteEmailEntry ee)
        {
            bool m_bRetVal = false;
            try
            {
                switch (ee.EML_FORMAT)
                {
                    case OUTPUT_MAILSTORE_TYPE.EML:
                        m_bRetVal = WriteEntryAsEML(ref ee, true);
                        break;
                    case OUTPUT_MAILSTORE_TYPE.MBOX:
                        m_bRetVal = WriteEntryAsMBOX(ee);
                        break;
                    case OUTPUT_MAILSTORE_TYPE.PST:
                    case OUTPUT_MAILSTORE_TYPE.PST_FILE:
                        m_bRetVal = WriteEntryAsPST(ee);
                        break;
                    case OUTPUT_MAILSTORE_TYPE.MSG:
                        m_bRetVal = WriteEntryAsMSG(ee);
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEmailEntry()", ex);
                return false;
            }
            return m_bRetVal;
        }

        /// <summary>
        /// Copies the item's temporary EML file into a folder tree under EML_WRITE_DESTINATION_PATH
        /// that mirrors the item's folder path, names it after the sanitized subject, and deletes
        /// the temporary file. An item without a temporary file path is skipped and yields false.
        /// </summary>
        private bool WriteEntryAsEML(ref OnWriteEmailEntry ee, bool p_bCreate)
        {
            string oldEMLName = string.Empty;
            bool bEMLCreatedorNot = false;
            Mail messageitemEml = (Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM;
            ee.SYS_MESSAGING_MAIL = messageitemEml;
            string filenamewithfoldername = string.Empty;
            try
            {
                // In demo mode the item inside CREATE_PARAMS_FOR_SINGLE_ITEM is passed by
                // reference to AddDemoConstraints with the sender and subject field names, and
                // whatever item comes back is stored before writing.
                if (m_IsDemoVersion)
                {
                    EMLFileChangerForDemo eMLFileChangerForDemo = new EMLFileChangerForDemo();
                    GenericMessageItem messageItem = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem;
                    eMLFileChangerForDemo.AddDemoConstraints(new String[] { "SenderEmailAddress", "Subject" }, ref messageItem, DemoPostion.RIGHT, "PrinoVex", m_TempPath);
                    ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem = messageItem;
                }
                if (string.IsNullOrEmpty(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                {
                }
                else
                {
                    // The subject becomes the file name, so it is written back with every invalid
                    // file-name character (backslash included) replaced; an empty subject becomes
                    // "nosubject".
                    if (!string.IsNullOrEmpty(ee.SYS_MESSAGING_MAIL.Subject))
                    {
                        ee.SYS_MESSAGING_MAIL.Subject = removeInvalidCharsFromFileName(ee.SYS_MESSAGING_MAIL.Subject);
                    }
                    else {
                        ee.SYS_MESSAGING_MAIL.Subject = "nosubject";
                        ee.SYS_MESSAGING_MAIL.Subject = removeInvalidCharsFromFileName(ee.SYS_MESSAGING_MAIL.Subject);
                    }

                    // Example: folder path "\\alice\\Inbox\\Work" splits into alice, Inbox, Work.
                    // A single segment is used as is; with more segments the first is dropped,
                    // giving <destination>\Inbox\Work.
                    string[] folderName = messageitemEml.m_strFolderPath.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                    string destPath = string.Empty;
                    if (folderName.Length == 1)
                    {
                        destPath = Path.Combine(ee.EML_WRITE_DESTINATION_PATH, folderName[0]);
                    }
                    else {
                        if (ee.ISOAuth)
                        {
                            for (int i = 1; i < folderName.Length; i++)
                            {
                                filenamewithfoldername = Path.Combine(filenamewithfoldername, folderName[i]);
                            }
                            // Quotes are removed first; RemoveInvalidCharsFromFileName keeps
                            // backslashes, so the nested folders survive as subdirectories.
                            filenamewithfoldername = filenamewithfoldername.Replace("\"", "");
                            filenamewithfoldername = RemoveInvalidCharsFromFileName(filenamewithfoldername);
                            lock (lockobj)
                            {
                                destPath = Path.Combine(ee.EML_WRITE_DESTINATION_PATH, filenamewithfoldername);
                            }
                        }
                        else {
                            for (int i = 1; i < folderName.Length; i++)
                            {
                                filenamewithfoldername = Path.Combine(filenamewithfoldername, folderName[i]);
                            }
                            filenamewithfoldername = filenamewithfoldername.TrimStart('"');
                            filenamewithfoldername = filenamewithfoldername.Replace("\"", "");
                            filenamewithfoldername = RemoveInvalidCharsFromFileName(filenamewithfoldername);
                            destPath = Path.Combine(ee.EML_WRITE_DESTINATION_PATH, filenamewithfoldername);
                        }
                    }
                    oldEMLName = string.Empty;


                    lock (lockobj)
                    {
                        // Target file is <folder>\<subject>.eml; a repeated subject is numbered
                        // further down.
                        oldEMLName = Path.Combine(destPath, ee.SYS_MESSAGING_MAIL.Subject + ".eml");
                    }

                    if (!Directory.Exists(destPath))
                    {
                        try
                        {
                            //check for length of string
                            if (destPath.Length > 242)
                            {
                                //Trunicate
                                while (destPath.Length > 242)
                                {
                                    destPath = destPath.Remove(destPath.Length - 1);
                                }
                            }
                            Directory.CreateDirectory(destPath);
                        }
                        catch (Exception)
                        {
                            // If the folder cannot be created, the message goes to a CDTPL folder
                            // directly under the destination root.
                            destPath = Path.Combine(ee.EML_WRITE_DESTINATION_PATH, "CDTPL");
                            Directory.CreateDirectory(destPath);
                        }
                    }

                    if (File.Exists(oldEMLName))
                    {
                        // Numbering keeps earlier messages with the same subject, e.g. "Hello.eml"
                        // becomes "Hello(1).eml".
                        oldEMLName = getNewFileSequence(oldEMLName);
                    }

                    // A full path over 242 characters is moved into <destination root>\CDTPL with
                    // a shortened name and eFileNameChanged is raised.
                    oldEMLName = GetShortFilePathIfExceedsLongPath(ee.EML_WRITE_DESTINATION_PATH, oldEMLName);
                    // File.Copy does not overwrite, so a name that became taken since the check
                    // throws and the method returns false.
                    File.Copy(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath, oldEMLName);
                    if (File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                        File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
                    bEMLCreatedorNot = true;
                }
            }
            catch (Exception ex)
            {
                // Free space is checked on the drive of the intended output file before logging.
                string MemPath = Path.GetPathRoot(oldEMLName);
                DriveInfo f_objMemory = new DriveInfo(MemPath);
                float fd = f_objMemory.AvailableFreeSpace / 1048576;
                if (fd < 10)
                {
                    if (eOnDriveFull != null)
                        eOnDriveFull.Invoke();
                }
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsEML()", ex);

                return false;
            }
            return bEMLCreatedorNot;
        }

        /// <summary>
        /// Replaces invalid file-name characters with '_' but keeps backslashes, double quotes and
        /// the directory separator, so a relative multi-level folder path stays nested. Example:
        /// "Inbox\Re: hi" gives "Inbox\Re_ hi". Callers strip quotes themselves; a colon is
        /// replaced, so absolute drive paths should not be passed in.
        /// </summary>
        public string RemoveInvalidCharsFromFileName(string filename)
        {
            string result = filename;
            try
            {

                char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                foreach (char c in invalidFileNameChars)
                {
                    if (c.Equals('\\') || c.Equals('"') || c.Equals(Path.DirectorySeparatorChar))
                    {
                        continue;
                    }
                    result = result.Replace(c, '_'); // Replace it with something else
                }

            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Alternative EML writer with the same copy-and-delete flow, differing in how the folder
        /// is chosen. In OAuth mode every folder segment is appended to
        /// CREATE_PARAMS_FOR_SINGLE_ITEM.DestinationFolderPath; otherwise only the last segment is
        /// placed under the destination. It does no truncation and has no CDTPL fallback.
        /// </summary>
        private bool WriteEntryAsEML1(ref OnWriteEmailEntry ee, bool p_bCreate)
        {
            string oldEMLName = string.Empty;
            bool bEMLCreatedorNot = false;
            Mail messageitemEml = (Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM;
            ee.SYS_MESSAGING_MAIL = messageitemEml;
            try
            {
                if (m_IsDemoVersion)
                {
                    EMLFileChangerForDemo eMLFileChangerForDemo = new EMLFileChangerForDemo();
                    GenericMessageItem messageItem = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem;
                    eMLFileChangerForDemo.AddDemoConstraints(new String[] { "SenderEmailAddress", "Subject" }, ref messageItem, DemoPostion.RIGHT, "PrinoVex", m_TempPath);
                    ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem = messageItem;
                }
                if (string.IsNullOrEmpty(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                {
                }
                else
                {
                    if (!string.IsNullOrEmpty(ee.SYS_MESSAGING_MAIL.Subject))
                    {
                        ee.SYS_MESSAGING_MAIL.Subject = removeInvalidCharsFromFileName(ee.SYS_MESSAGING_MAIL.Subject);
                    }
                    else
                    {
                        ee.SYS_MESSAGING_MAIL.Subject = "nosubject";
                        ee.SYS_MESSAGING_MAIL.Subject = removeInvalidCharsFromFileName(ee.SYS_MESSAGING_MAIL.Subject);
                    }
                    string[] folderName = messageitemEml.m_strFolderPath.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                    string destPath=string.Empty;
                    if (folderName.Length == 1)
                    {
                        destPath = Path.Combine(ee.EML_WRITE_DESTINATION_PATH, folderName[0]);
                    }
                    else
                    {
                        if (ee.ISOAuth)
                        {
                            string retpath = string.Empty;
                            // Example: "\\alice\\Inbox" with DestinationFolderPath "D:\Out" gives
                            // "D:\Out\alice\Inbox".
                            for (int i = 0; i < folderName.Length; i++)
                            {
                                retpath = retpath + "\\" + folderName[i];
                            }
                            destPath = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.DestinationFolderPath + retpath;
                        }
                        else
                        {
                            for (int i = 1; i < folderName.Length; i++)
                            {
                                // destPath is reassigned on each pass, so only the last segment
                                // remains, e.g. "\\alice\\Inbox\\Work" gives <destination>\Work.
                                destPath = ee.EML_WRITE_DESTINATION_PATH + '\\' + folderName[i];
                            }
                        }
                    }

                    oldEMLName = Path.Combine(destPath, ee.SYS_MESSAGING_MAIL.Subject + ".eml");


                    if (!Directory.Exists(destPath))
                    {
                        Directory.CreateDirectory(destPath);
                    }


                    if (File.Exists(oldEMLName))
                    {
                        oldEMLName = getNewFileSequence(oldEMLName);
                    }

                    // With a null folder argument a shortened file stays in its own folder instead
                    // of moving to CDTPL.
                    oldEMLName = GetShortFilePathIfExceedsLongPath(null, oldEMLName);

                    File.Copy(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath, oldEMLName);

                    if (File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                        File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
                    bEMLCreatedorNot = true;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsEML()", ex);

                return false;
            }
            return bEMLCreatedorNot;
        }

        /// <summary>
        /// Remove Invalid From External Source 
        /// </summary>
        /// <param name="p_FileName">string</param>
        /// <returns></returns>
        private string removeInvalidCharsFromFileName(string p_FileName)
        {
            // Replaces every character from Path.GetInvalidFileNameChars, backslash included, with
            // '_', e.g. "a/b:c" gives "a_b_c". Null or empty input, or an exception, returns null,
            // which is why callers substitute "nosubject" before calling.
            try
            {
                #region "invalidFileNameChars array"
                char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                #endregion
                if (!string.IsNullOrEmpty(p_FileName))
                {
                    foreach (char c in invalidFileNameChars)
                    {
                        p_FileName = p_FileName.Replace(c, '_'); // Replace it with something else
                    }
                    return p_FileName;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "removeInvalidCharsFromFileName", ex);
            }
            return null;

        }

        //Check For File Long To The Specify Famework Support
        internal string GetShortFilePathIfExceedsLongPath(string ShortFolderPath, string DestinationFilePath)
        {
            // Leaves paths of up to 242 characters unchanged. Longer ones move into
            // ShortFolderPath\CDTPL (created if needed), or stay in their own folder when
            // ShortFolderPath is empty. The file stem is then cut one character at a time until
            // the path fits or one character is left, the extension is re-added, the name is
            // numbered if taken, and eFileNameChanged reports both names. On an exception the
            // input path comes back.
            bool b_IsPathTooLongForEML = false;
            string retpath = DestinationFilePath;
            string filenamewithoutes = null;
            string filenameExtn = null;
            try
            {

                if (!string.IsNullOrEmpty(retpath))
                {

                    // The stem is the text between the last separator and the last dot; a name
                    // without a dot makes Substring throw, which returns the original path.
                    filenamewithoutes = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    filenamewithoutes = filenamewithoutes.Substring(0, filenamewithoutes.LastIndexOf('.'));
                    filenameExtn = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('.'));
                    if (DestinationFilePath.Length > 242)
                    {
                        b_IsPathTooLongForEML = true;
                    }
                    if (b_IsPathTooLongForEML)
                    {
                        ExportFileInfo obj_exprt = new ExportFileInfo();
                        obj_exprt.OriginalFileName = DestinationFilePath;
                        if (string.IsNullOrEmpty(ShortFolderPath))
                        {
                            ShortFolderPath = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf(Path.DirectorySeparatorChar));
                        }
                        else
                        {
                            if (!Directory.Exists(ShortFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + "CDTPL"))
                            {
                                Directory.CreateDirectory(ShortFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + "CDTPL");
                                ShortFolderPath = ShortFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + "CDTPL";
                            }
                            else
                            {
                                ShortFolderPath = ShortFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + "CDTPL";
                            }
                        }
                        // Example: a folder part of 200 characters plus separator and a
                        // 60-character stem gives 261, so the loop cuts the stem to 41 characters
                        // (242 total); the extension is appended afterwards, so ".eml" brings it
                        // to 246.
                        retpath = ShortFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + filenamewithoutes;
                        int filenamelen = filenamewithoutes.Length;

                        if (retpath.Length > 242)
                        {
                            while (retpath.Length > 242)
                            {
                                if (filenamelen == 1)
                                    break;

                                retpath = ShortFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + filenamewithoutes.Substring(0, (filenamelen - 1));
                                filenamelen--;
                            }
                        }
                        retpath = retpath + filenameExtn;

                        // Numbering runs after truncation because cutting stems can make two long
                        // names identical.
                        retpath = getNewFileSequence(retpath);
                        obj_exprt.ChangedFileName = retpath;
                        if (eFileNameChanged != null)
                            eFileNameChanged.Invoke(obj_exprt);
                    }
                    else
                    {
                        retpath = DestinationFilePath;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetShortFilePathIfExceedsLongPath", ex);

            }
            return retpath;
        }



        /// <summary>
        /// Create New sequence of file name for same folder
        /// </summary>
        /// <param name="f_strSrcFilepath">string</param>
        /// <returns></returns>
        private string getNewFileSequence(string f_strSrcFilepath)
        {
            // Returns the input when no file exists there; otherwise tries stem(1)ext, stem(2)ext,
            // and so on, always from the original stem. Example: if "Report.eml" and
            // "Report(1).eml" exist, the result is "Report(2).eml". On an exception the last
            // candidate is returned.
            int i = 1;
            string f_new_strFilePath;
            string fullpath = Path.GetDirectoryName(f_strSrcFilepath);
            f_new_strFilePath = f_strSrcFilepath;
            string file = Path.GetFileName(f_strSrcFilepath);
            string ext = Path.GetExtension(f_strSrcFilepath);
            try
            {
                while (File.Exists(f_new_strFilePath))
                {
                    f_new_strFilePath = System.IO.Path.GetFileNameWithoutExtension(f_strSrcFilepath);
                    f_new_strFilePath = f_new_strFilePath + "(" + i + ")";
                    f_new_strFilePath = Path.Combine(fullpath, f_new_strFilePath + ext);
                    i++;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "getNewFileSequence", ex);
            }
            finally
            {
                f_strSrcFilepath = null;
                ext = null;
                file = null;
            }
            return f_new_strFilePath;
        }

        private string getNewEMLName(string p_strDestPath, string p_strEMLName)
        {
            // Builds names as p_strEMLName(i) starting at 0 with no extension added, returning the
            // first one not present in p_strDestPath, e.g. "Mail" gives "Mail(0)" when that is
            // free.
            string p_strRetVal = null;
            bool p_bEMLExists = true;
            int i = 0;
            try
            {

                while (p_bEMLExists)
                {
                    p_strRetVal = null;
                    p_strRetVal = p_strEMLName + "(" + i + ")";
                    p_bEMLExists = File.Exists(Path.Combine(p_strDestPath, p_strRetVal));
                    i++;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "getNewEMLName", ex);
            }
            return p_strRetVal;
        }

        /// <summary>
        /// Write Entery As MBOX
        /// </summary>
        /// <param name="ee"></param>
        /// <returns></returns>
        private bool WriteEntryAsMBOX(OnWriteEmailEntry ee)
        {
            // Passes one message to the MBOX writer. The registered folder is looked up by the
            // cleaned folder path, its path is rewritten for the writer, and the item goes to
            // AddItem with ShortFolderPath set to the destination root. Afterwards the temporary
            // EML file is deleted. A folder that writeFolder never registered leaves objAFolder
            // null, so the first access throws and the method returns false.
            bool bRetVal = false;
            Folder objAFolder = null;
            GenericMessageItem[] GenericItemObj1 = null;
            CreateParams[] CreatePrams1 = null;
            string oldEMLName = string.Empty;

            try
            {
                if (m_IsDemoVersion)
                {
                    EMLFileChangerForDemo eMLFileChangerForDemo = new EMLFileChangerForDemo();
                    GenericMessageItem messageItem = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem;
                    eMLFileChangerForDemo.AddDemoConstraints(new String[] { "SenderEmailAddress", "Subject" }, ref messageItem, DemoPostion.RIGHT, "PrinoVex", m_TempPath);
                    ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem = messageItem;
                }

                oldEMLName = string.Empty;

                string destinationPath = ee.EML_WRITE_DESTINATION_PATH;
                string strFolderPath = ee.SYS_MESSAGING_MAIL.m_strFolderPath;
                // Cleaned the same way writeFolder built its keys (quotes removed, invalid
                // characters replaced) so the lookup matches.
                strFolderPath = strFolderPath.Replace("\"", "");
                strFolderPath = RemoveInvalidCharsFromFileName(strFolderPath);

                if (m_objAddedFolderList.ContainsKey(strFolderPath))
                {
                    objAFolder = (Folder)m_objAddedFolderList[strFolderPath];
                    // objAFolder is the instance stored in m_objAddedFolderList, so this and the
                    // later path and name changes also affect the registered folder seen by later
                    // items; the table key itself stays the same.
                    objAFolder.m_folderPath = strFolderPath;

                }
                // A folder name containing '/' is replaced with the last backslash segment of its
                // path, e.g. "Work\Sent" gives "Sent".
                if (objAFolder.m_strFolderName.Contains("/"))
                    objAFolder.m_strFolderName = objAFolder.m_folderPath.Substring(objAFolder.m_folderPath.LastIndexOf("\\") + 1);

                int i = ee.EML_WRITE_DESTINATION_PATH.LastIndexOf("\\");
                string foldername = ee.EML_WRITE_DESTINATION_PATH.Substring(i + 1);

                string[] folderName = objAFolder.m_folderPath.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                string destPath = string.Empty;
                if (folderName.Length == 1)
                {
                    destPath = Path.Combine(ee.EML_WRITE_DESTINATION_PATH, folderName[0]);
                }
                else
                {
                    if (ee.ISOAuth)
                    {
                        string retpath = string.Empty;
                        // OAuth mode keeps every segment with a leading backslash, e.g.
                        // "\\alice\\Inbox" stays "\\alice\\Inbox" after cleaning.
                        for (int i1 = 0; i1 < folderName.Length; i1++)
                        {
                            retpath = retpath + "\\" + folderName[i1];
                        }

                        retpath = retpath.Replace("\"", "");
                        retpath = RemoveInvalidCharsFromFileName(retpath);

                        objAFolder.m_folderPath = retpath;
                        objAFolder.m_strFolderName = removeInvalidCharsFromFileName(objAFolder.m_strFolderName);
                    }
                    else
                    {
                        // Otherwise the first segment is dropped, e.g. "\\alice\\Inbox\\Work"
                        // becomes "\\Inbox\\Work".
                        for (int i1 = 1; i1 < folderName.Length; i1++)
                        {
                            destPath = destPath + '\\' + folderName[i1];
                        }
                        string retpath1 = destPath.TrimStart('"');
                        retpath1 = retpath1.Replace("\"", "");
                        retpath1 = RemoveInvalidCharsFromFileName(retpath1);

                        objAFolder.m_folderPath = retpath1;
                        objAFolder.m_strFolderName = removeInvalidCharsFromFileName(objAFolder.m_strFolderName);
                    }
                }
                // The writer receives the destination root separately from the folder path in the
                // item parameters.
                ee.CREATE_PARAMS_FOR_SINGLE_ITEM.ShortFolderPath=ee.EML_WRITE_DESTINATION_PATH;
                bool res = m_objFileWriterMgr.AddItem(objAFolder, ee.CREATE_PARAMS_FOR_SINGLE_ITEM);
                bRetVal = res;

                // DeleteEML removes the destination only when it is an existing file; for a
                // directory File.Exists is false and nothing happens.
                bool check = DeleteEML(ee.EML_WRITE_DESTINATION_PATH);
                if (File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                    File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
            }
            catch (Exception ex)
            {
                // Free space is checked on the destination root's drive before logging.
                string MemPath = Path.GetPathRoot(ee.EML_WRITE_DESTINATION_PATH);
                DriveInfo f_objMemory = new DriveInfo(MemPath);
                float fd = f_objMemory.AvailableFreeSpace / 1048576;
                if (fd < 10)
                {
                    if (eOnDriveFull != null)
                        eOnDriveFull.Invoke();
                }
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsMBOX", ex);
                return false;
            }
            finally
            {
                objAFolder = null;
                GenericItemObj1 = null;
            }
            return bRetVal;

        }

        /// <summary>
        /// Alternative MBOX writer. It looks the folder up by the raw folder path without cleaning
        /// and gives the writer a folder path built from the last segment of the destination root
        /// plus the folder's segments after the first. Example: destination "D:\Out\alice" and path
        /// "\\alice\\Inbox\\Work" give "alice\Inbox\Work".
        /// </summary>
        private bool WriteEntryAsMBOX1(OnWriteEmailEntry ee)
        {
            bool bRetVal = false;
            Folder objAFolder = null;
            GenericMessageItem[] GenericItemObj1 = null;
            CreateParams[] CreatePrams1 = null;
            string oldEMLName = string.Empty;
            try
            {
                if (m_IsDemoVersion)
                {
                    EMLFileChangerForDemo eMLFileChangerForDemo = new EMLFileChangerForDemo();
                    GenericMessageItem messageItem = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem;
                    eMLFileChangerForDemo.AddDemoConstraints(new String[] { "SenderEmailAddress", "Subject" }, ref messageItem, DemoPostion.RIGHT, "PrinoVex", m_TempPath);
                    ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem = messageItem;
                }

                oldEMLName = string.Empty;

                string destinationPath = ee.EML_WRITE_DESTINATION_PATH;
                string strFolderPath = ee.SYS_MESSAGING_MAIL.m_strFolderPath;

                if (m_objAddedFolderList.ContainsKey(strFolderPath))
                {
                    objAFolder = (Folder)m_objAddedFolderList[strFolderPath];
                }

                if (objAFolder.m_strFolderName.Contains("/"))
                    objAFolder.m_strFolderName = objAFolder.m_folderPath.Substring(objAFolder.m_folderPath.LastIndexOf("\\") + 1);

                int i = ee.EML_WRITE_DESTINATION_PATH.LastIndexOf("\\");
                string foldername = ee.EML_WRITE_DESTINATION_PATH.Substring(i + 1);

                string[] folderName = objAFolder.m_folderPath.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                string destPath = string.Empty;
                if (folderName.Length == 1)
                {
                    destPath = Path.Combine(ee.EML_WRITE_DESTINATION_PATH, folderName[0]);
                }
                else
                {
                    for (int i1 = 1; i1 < folderName.Length; i1++)
                    {
                        destPath = destPath + '\\' + folderName[i1];
                    }
                }
                objAFolder.m_folderPath = foldername + destPath;

                bool res = m_objFileWriterMgr.AddItem(objAFolder, ee.CREATE_PARAMS_FOR_SINGLE_ITEM);
                bRetVal = res;
                bool check = DeleteEML(ee.EML_WRITE_DESTINATION_PATH);
                if (File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                    File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsMBOX", ex);
                return false;
            }
            finally
            {
                objAFolder = null;
                GenericItemObj1 = null;
            }
            return bRetVal;

        }


        /// <summary>
        /// Passes one message to the MSG writer. It creates a directory under the destination that
        /// mirrors the item's folder path (first segment dropped when there are several), truncated
        /// to 242 characters, then hands the item to AddItem with that directory, the subject as
        /// file stem and the destination root as ShortFolderPath. The temporary EML file is deleted
        /// afterwards.
        /// </summary>
        private bool WriteEntryAsMSG(OnWriteEmailEntry ee)
        {
            Folder objAFolder = null;
            CreateParams WriteParams = null;
            string destPath = string.Empty;
            string mailSubject = string.Empty;
            bool _returnFlag1 = false;
            string DestFileName = string.Empty;
            try
            {
                if (m_IsDemoVersion)
                {
                    EMLFileChangerForDemo eMLFileChangerForDemo = new EMLFileChangerForDemo();
                    GenericMessageItem messageItem = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem;
                    eMLFileChangerForDemo.AddDemoConstraints(new String[] { "SenderEmailAddress", "Subject" }, ref messageItem, DemoPostion.RIGHT, "PrinoVex", m_TempPath);
                    ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem = messageItem;
                }

                destPath = ee.SYS_MESSAGING_MAIL.m_strFolderPath;
                mailSubject = ((Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).Subject;
                // Example: "\\alice\\Inbox\\" trims to "alice\\Inbox", splits into alice and
                // Inbox, and yields "\\Inbox"; a lone "\\Inbox" yields "\\Inbox" as well.
                destPath = destPath.Trim('\\');
                string[] folderName = destPath.Split(new char[] { '\\' });
                if (folderName.Length == 1)
                {
                    DestFileName = "\\" + folderName[0];
                }
                else
                {
                    if (ee.ISOAuth)
                    {
                        destPath = string.Empty;
                        for (int i = 1; i < folderName.Length; i++)
                        {
                            DestFileName = DestFileName + "\\" + folderName[i];
                        }
                        DestFileName = DestFileName.Replace("\"", "");
                        DestFileName = RemoveInvalidCharsFromFileName(DestFileName);
                    }
                    else
                    {
                        for (int i = 1; i < folderName.Length; i++)
                        {
                            DestFileName = DestFileName + "\\" + folderName[i];
                        }
                        DestFileName = DestFileName.TrimStart('"');
                        DestFileName = DestFileName.Replace("\"", "");
                        DestFileName = RemoveInvalidCharsFromFileName(DestFileName);
                    }
                }
                // The leading backslash is trimmed so Path.Combine appends the relative part
                // instead of treating it as rooted, e.g. "D:\Out" + "\Inbox" gives "D:\Out\Inbox".
                string newPath = Path.Combine(ee.EML_WRITE_DESTINATION_PATH, DestFileName.Trim('\\').Replace('\\', Path.DirectorySeparatorChar));

                try
                {
                    if (!System.IO.Directory.Exists(newPath))
                    {
                        //check for length of string
                        if (newPath.Length > 242)
                        {
                            //Trunicate
                            while (newPath.Length > 242)
                            {
                                newPath = newPath.Remove(newPath.Length - 1);
                            }
                        }
                        Directory.CreateDirectory(newPath);
                    }
                }
                catch (Exception) { }

                // The lookup uses the raw folder path; when it is not a key, objAFolder stays null
                // and null is what AddItem receives.
                if (m_objAddedFolderList.ContainsKey(ee.SYS_MESSAGING_MAIL.m_strFolderPath))
                {
                    objAFolder = (Folder)m_objAddedFolderList[ee.SYS_MESSAGING_MAIL.m_strFolderPath];
                }
                // The shared parameter object is changed in place, so the caller's
                // CREATE_PARAMS_FOR_SINGLE_ITEM carries these values afterwards; the subject is
                // passed without file-name sanitizing here.
                WriteParams = ee.CREATE_PARAMS_FOR_SINGLE_ITEM;
                WriteParams.DestinationFileNameWithoutExtension = mailSubject;
                WriteParams.ShortFolderPath = ee.EML_WRITE_DESTINATION_PATH;
                WriteParams.DestinationFolderPath = newPath;
                WriteParams.demoLimitationDetails = new DemoLimitaionDetails();
                _returnFlag1 = m_objFileWriterMgr.AddItem(objAFolder, WriteParams);

                if (File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                    File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
            }
            catch (Exception ex)
            {
                string MemPath = Path.GetPathRoot(ee.EML_WRITE_DESTINATION_PATH);
                DriveInfo f_objMemory = new DriveInfo(MemPath);
                float fd = f_objMemory.AvailableFreeSpace / 1048576;
                if (fd < 10)
                {
                    if (eOnDriveFull != null)
                        eOnDriveFull.Invoke();
                }
                // Log entries from this method carry the WriteEntryAsMBOX label, so search the log
                // by that name.
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsMBOX", ex);
                return false;
            }
            return _returnFlag1;
        }

        /// <summary>
        /// Alternative MSG writer that targets CREATE_PARAMS_FOR_SINGLE_ITEM.DestinationFolderPath
        /// plus "\" plus the trimmed folder path, e.g. "D:\Out" and "\\alice\\Inbox" give
        /// "D:\Out\alice\Inbox", without creating directories or sanitizing names.
        /// </summary>
        private bool WriteEntryAsMSG1(OnWriteEmailEntry ee)
        {
            Folder objAFolder = null;
            CreateParams WriteParams = null;
            string destPath = string.Empty;
            string strFilePath = string.Empty;
            string mailSubject = string.Empty;
            bool _returnFlag1 = false;
            try
            {
                if (m_IsDemoVersion)
                {
                    EMLFileChangerForDemo eMLFileChangerForDemo = new EMLFileChangerForDemo();
                    GenericMessageItem messageItem = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem;
                    eMLFileChangerForDemo.AddDemoConstraints(new String[] { "SenderEmailAddress", "Subject" }, ref messageItem, DemoPostion.RIGHT, "PrinoVex", m_TempPath);
                    ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem = messageItem;
                }

                destPath = ee.SYS_MESSAGING_MAIL.m_strFolderPath;
                mailSubject = ((Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).Subject;
                destPath = destPath.Trim('\\');
                strFilePath = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.DestinationFolderPath + "\\" + destPath;

                if (m_objAddedFolderList.ContainsKey(ee.SYS_MESSAGING_MAIL.m_strFolderPath))
                {
                    objAFolder = (Folder)m_objAddedFolderList[ee.SYS_MESSAGING_MAIL.m_strFolderPath];
                }
                WriteParams = ee.CREATE_PARAMS_FOR_SINGLE_ITEM;
                WriteParams.DestinationFileNameWithoutExtension = mailSubject;
                WriteParams.DestinationFolderPath = strFilePath;
                WriteParams.demoLimitationDetails = new DemoLimitaionDetails();
                _returnFlag1 = m_objFileWriterMgr.AddItem(objAFolder, WriteParams);

                if (File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                    File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsMBOX", ex);
                return false;
            }
            return _returnFlag1;
        }

        private string getFileName(GenericMessageItem p_GenricItemObj)
        {
            // Returns the subject for mail items and an empty string for every other item type;
            // errors are logged under the WriteEntryAsMBOX label.
            string fName = string.Empty;
            try
            {
                switch (p_GenricItemObj.m_objIPMClassType)
                {
                    case IPMClassType.IPMMail:
                        fName = ((Mail)p_GenricItemObj).Subject;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsMBOX", ex);
            }
            return fName;
        }

        private bool DeleteEML(string p_strEMLPathForDelete)
        {
            // Returns true only when the path named an existing file and it was deleted; null,
            // empty, missing paths and delete errors give false.
            try
            {
                if (!string.IsNullOrEmpty(p_strEMLPathForDelete) && System.IO.File.Exists(p_strEMLPathForDelete))
                {
                    System.IO.File.Delete(p_strEMLPathForDelete);
                }
                else
                {
                    return false;
                }

            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "DeleteEML", e);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Registers a folder once per cleaned path. The input is cloned so the caller's object is
        /// left alone; '/' becomes '\', quotes are removed and other invalid characters become '_',
        /// e.g. "Work/Sent" gives "Work\Sent". For the PST writer type the folder is also created
        /// in that mailbox's writer and AddFolder's result is returned. Other types and
        /// already-registered folders return false even though registration succeeded or already
        /// exists.
        /// </summary>
        public bool writeFolder(Folder p_objSysMessagingFolder)
        {
            bool returnResult = false;
            Folder objAFolder = new Folder();
            objAFolder.Clone(p_objSysMessagingFolder);
            try
            {
                // Hashtable.Contains checks keys only, the same as ContainsKey.
                if (!m_objAddedFolderList.Contains(objAFolder.m_folderPath))
                {
                    if (objAFolder.m_folderPath.Contains("/"))
                        objAFolder.m_folderPath = objAFolder.m_folderPath.Replace("/", "\\");

                    objAFolder.m_folderPath = objAFolder.m_folderPath.Replace("\"", "");
                    objAFolder.m_folderPath = RemoveInvalidCharsFromFileName(objAFolder.m_folderPath);
                        if (!string.IsNullOrEmpty(f_WriterType) && f_WriterType != OUTPUT_MAILSTORE_TYPE.MBOX.ToString() && f_WriterType != OUTPUT_MAILSTORE_TYPE.EML.ToString() && f_WriterType != OUTPUT_MAILSTORE_TYPE.MSG.ToString())
                        {
                                // Uses the writer created for this folder's mailbox when one
                                // exists, so folders land in the correct output store when several
                                // mailboxes are backed up.
                                if (m_UserNWriterObj.ContainsKey(objAFolder.m_strMailboxName))
                                    m_objFileWriterMgr = (IWriter)m_UserNWriterObj[objAFolder.m_strMailboxName];
                            returnResult = m_objFileWriterMgr.AddFolder(objAFolder);


                        }
                        // Stored under the cleaned path; Add throws on an existing key, which the
                        // catch turns into false.
                        m_objAddedFolderList.Add(objAFolder.m_folderPath, objAFolder);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "writeFolder", ex);
                returnResult = false;
            }
            return returnResult;

        }
        /// <summary>
        /// Passes one item to the PST writer. The folder key is SYS_FOLDER.m_folderPath for
        /// appointments and contacts, or the cleaned mail folder path for mail; other item types
        /// keep an empty key. Under lockobj the registered folder is found, the mailbox's writer is
        /// selected and AddItem is called. For mail the temporary EML file is deleted. An
        /// unregistered folder leaves the result false and writes nothing.
        /// </summary>
        private bool WriteEntryAsPST(OnWriteEmailEntry ee)
        {
            bool retVal = false;
            Folder currentFolder = null;
            try
            {

                string destinationPath = string.Empty;

                string strFolderPath = ee.EML_WRITE_DESTINATION_PATH;
                
                string strfoldername = string.Empty;
                switch (ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM.m_objIPMClassType)
                {
                    case IPMClassType.IPMAppointment:
                        strfoldername = ee.SYS_FOLDER.m_folderPath;
                        break;
                    case IPMClassType.IPMContact:
                        strfoldername = ee.SYS_FOLDER.m_folderPath;
                        break;
                    case IPMClassType.IPMMail:
                        if (m_IsDemoVersion)
                        {
                            EMLFileChangerForDemo eMLFileChangerForDemo = new EMLFileChangerForDemo();
                            GenericMessageItem messageItem = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem;
                            eMLFileChangerForDemo.AddDemoConstraints(new String[] { "SenderEmailAddress", "Subject" }, ref messageItem, DemoPostion.RIGHT, "PrinoVex", m_TempPath);
                            ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem = messageItem;
                        }
                        strfoldername = ((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).m_strFolderPath;
                        strfoldername = strfoldername.Replace("\"", "");
                        strfoldername = RemoveInvalidCharsFromFileName(strfoldername);
                        break;
                }

                if (ee.CREATE_PARAMS_FOR_SINGLE_ITEM != null)
                {
                    // The lock keeps writer selection and AddItem together, because
                    // m_objFileWriterMgr is shared and another thread could swap it between those
                    // steps.
                    lock (lockobj)
                    {
                        if (m_objAddedFolderList.ContainsKey(strfoldername))
                        {
                            currentFolder = (Folder)m_objAddedFolderList[strfoldername];
                            currentFolder.m_folderPath = strfoldername;


                            // The writer receives the destination root through the item
                            // parameters.
                            ee.CREATE_PARAMS_FOR_SINGLE_ITEM.ShortFolderPath = ee.EML_WRITE_DESTINATION_PATH;
                            if (m_UserNWriterObj.ContainsKey(currentFolder.m_strMailboxName))
                                m_objFileWriterMgr = (IWriter)m_UserNWriterObj[currentFolder.m_strMailboxName];
                            // A missing writer is logged with the mailbox name instead of
                            // throwing, and the result stays false.
                            if (m_objFileWriterMgr != null)
                                retVal = m_objFileWriterMgr.AddItem(currentFolder, ee.CREATE_PARAMS_FOR_SINGLE_ITEM);
                            else
                                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsPST", "pst writer obj null,mailboxname"+currentFolder.m_strMailboxName);
                            if (
                                ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM.m_objIPMClassType.Equals(IPMClassType.IPMMail)
                                )
                            {
                                if (
                                    File.Exists(((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).m_strEMLFilePath)
                                    ) File.Delete(((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).m_strEMLFilePath);
                            }
                        }
                    }

                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                // Free space is checked on the destination root's drive before logging.
                string MemPath = Path.GetPathRoot(ee.EML_WRITE_DESTINATION_PATH);
                DriveInfo f_objMemory = new DriveInfo(MemPath);
                float fd = f_objMemory.AvailableFreeSpace / 1048576;
                if (fd < 10)
                {
                    if (eOnDriveFull != null)
                        eOnDriveFull.Invoke();
                }
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsPST", ex);
                return false;
            }
            finally
            {
                currentFolder = null;
            }
            return retVal;
        }

        /// <summary>
        /// Alternative PST writer that looks folders up by the raw mail folder path, does not lock,
        /// and always uses the current m_objFileWriterMgr instead of a per-mailbox writer.
        /// </summary>
        private bool WriteEntryAsPST1(OnWriteEmailEntry ee)
        {
            bool retVal = false;
            Folder objAFolder = null;
            try
            {

                string destinationPath = string.Empty;

                string strFolderPath = ee.EML_WRITE_DESTINATION_PATH;

                string strfoldername = string.Empty;
                switch (ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM.m_objIPMClassType)
                {
                    case IPMClassType.IPMAppointment:
                        strfoldername = ee.SYS_FOLDER.m_folderPath;
                        break;
                    case IPMClassType.IPMContact:
                        strfoldername = ee.SYS_FOLDER.m_folderPath;
                        break;
                    case IPMClassType.IPMMail:
                        if (m_IsDemoVersion)
                        {
                            EMLFileChangerForDemo eMLFileChangerForDemo = new EMLFileChangerForDemo();
                            GenericMessageItem messageItem = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem;
                            eMLFileChangerForDemo.AddDemoConstraints(new String[] { "SenderEmailAddress", "Subject" }, ref messageItem, DemoPostion.RIGHT, "PrinoVex", m_TempPath);
                            ee.CREATE_PARAMS_FOR_SINGLE_ITEM.objGenericMsgItem = messageItem;
                        }
                        strfoldername = ((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).m_strFolderPath;
                        break;
                }

                if (ee.CREATE_PARAMS_FOR_SINGLE_ITEM != null)
                {
                    if (m_objAddedFolderList.ContainsKey(strfoldername))
                    {
                        objAFolder = (Folder)m_objAddedFolderList[strfoldername];
                        objAFolder.m_folderPath = strfoldername;




                        retVal = m_objFileWriterMgr.AddItem(objAFolder, ee.CREATE_PARAMS_FOR_SINGLE_ITEM);
                        if (
                            ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM.m_objIPMClassType.Equals(IPMClassType.IPMMail)
                            )
                        {
                            if (
                                File.Exists(((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).m_strEMLFilePath)
                                ) File.Delete(((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).m_strEMLFilePath);
                        }
                    }

                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsPST", ex);
                return false;
            }
            finally
            {
                objAFolder = null;
            }
            return retVal;
        }

        /// <summary>
        /// This code only write  the file in output in the format user selected 
        /// User username and domain as A folder name and then respective files
        /// </summary>
        /// <param name="ee"></param>
        /// <returns></returns>
        public bool CreateBackupFile(OnWriteOutputFileFromUserName ee)
        {
            // Prepares a backup run. The output name, destination, type and optional date range
            // are stored in fields the item writers read later. PST, MBOX and MSG then load their
            // writer DLL from the catalog into m_objFileWriterMgr; EML needs no writer. It returns
            // false when the catalog lacks the needed entry or when an exception occurs, and true
            // otherwise, including for types without a case here.
            bool retValue = false;
            string p_strDllFullPathToLoad = string.Empty;
            string catalogName = string.Empty;
            // These fields outlive this call; m_strFileName in particular becomes the mailbox name
            // used for contact and calendar folders.
            m_strFileName = ee.FILE_NAME;
            m_strDestinationPath = ee.DESTINATION_PATH;
            m_strOutPutFileType = ee.OUTPUT_FILE_TYPE;
            m_IsDateFilter = ee.IsFilter;

            if (m_IsDateFilter)
            {
                m_ToDate = ee.TODate;
                m_FromDate = ee.FromDate;
            }

            TORTEZA.Writer.IWriter fileWriter = null;
            try
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "CreateBackupFile", "Insode The WriteTheOutPutFileFromUserName ");

                if (m_IsDateFilter)
                {
                    m_ToDate = ee.TODate;
                    m_FromDate = ee.FromDate;
                }

                switch (ee.OUTPUT_FILE_TYPE)
                {

                    case OUTPUT_MAILSTORE_TYPE.PST:
                        // writeFolder checks this string to decide whether folders must also be
                        // created inside the writer.
                        f_WriterType = OUTPUT_MAILSTORE_TYPE.PST.ToString();

                        catalogName = "Microsoft Outlook";
                        if (!m_objWriterDLLList.Contains(catalogName))
                        {
                            return false;
                        }
                        p_strDllFullPathToLoad = m_objWriterDLLList[catalogName].ToString();
                        // Catalog paths are relative to the folder holding the executing assembly.
                        p_strDllFullPathToLoad = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), p_strDllFullPathToLoad);
                        m_objExceptionLogger.LogError(CLASS_NAME, "CreateBackupFile", "DLL To LOAD = " + p_strDllFullPathToLoad);

                        fileWriter = (IWriter)this.CreateWriterObject(ee, p_strDllFullPathToLoad);
                        // No new writer is created when the destination file already exists (see
                        // CreateWriterObject); a writer registered earlier under the same file
                        // name is then reused.
                        if (fileWriter == null)
                        {
                            if (m_UserNWriterObj.ContainsKey(m_strFileName))
                            {
                                m_objFileWriterMgr = (IWriter)m_UserNWriterObj[m_strFileName];
                            }

                            m_objExceptionLogger.LogError(CLASS_NAME, "CreateBackupFile", "Object Unablle To Initialsise\n" + p_strDllFullPathToLoad);
                        }
                        else
                        {
                            lock (lockobj)
                            {
                                // DiskFullContinue set to true lets the writer's first drive-full
                                // report reach eOnDriveFull; the handler clears it afterwards.
                                fileWriter.DiskFullContinue = true;
                                fileWriter.OnExportDriveFull += new ExportDriveFull(f_objPSTWriter_eOnDriveFull);
                                m_objFileWriterMgr = fileWriter;
                                // Registration lets later calls pick this writer by mailbox name;
                                // repeating a file name makes Add throw, and the method returns
                                // false.
                                m_UserNWriterObj.Add(m_strFileName, m_objFileWriterMgr);
                            }
                        }
                        break;
                    case OUTPUT_MAILSTORE_TYPE.MBOX:
                        f_WriterType = OUTPUT_MAILSTORE_TYPE.MBOX.ToString();

                        catalogName = "MBOX";
                        if (!m_objWriterDLLList.Contains(catalogName))
                        {
                            return false;
                        }
                        p_strDllFullPathToLoad = m_objWriterDLLList[catalogName].ToString();
                        p_strDllFullPathToLoad = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), p_strDllFullPathToLoad);
                        fileWriter = (IWriter)this.CreateWriterObject(ee, p_strDllFullPathToLoad);
                        if (fileWriter != null)
                        {
                            fileWriter.OnExportDriveFull += new ExportDriveFull(f_objPSTWriter_eOnDriveFull);
                        }
                        // Assigned even when creation returned null, in which case later MBOX
                        // writes fail with an exception inside those methods and return false.
                        m_objFileWriterMgr = fileWriter;

                        break;
                    case OUTPUT_MAILSTORE_TYPE.EML:
                        f_WriterType = OUTPUT_MAILSTORE_TYPE.EML.ToString();
                        // EML output copies files directly, so no writer DLL is loaded.
                        break;
                    case OUTPUT_MAILSTORE_TYPE.MSG:

                        catalogName = "MSG";
                        f_WriterType = OUTPUT_MAILSTORE_TYPE.MSG.ToString();
                        if (!m_objWriterDLLList.Contains(catalogName))
                        {
                            return false;
                        }
                        p_strDllFullPathToLoad = m_objWriterDLLList[catalogName].ToString();
                        p_strDllFullPathToLoad = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), p_strDllFullPathToLoad);
                        fileWriter = (IWriter)this.CreateWriterObject(ee, p_strDllFullPathToLoad);


                        
                        // The MSG branch has no null check, so a null writer makes this line throw
                        // and the method returns false.
                        fileWriter.DiskFullContinue =true;
                        // MSG output can rename files, so the writer's rename notice is forwarded
                        // to eFileNameChanged.
                        fileWriter.onExportFileNameChanged+=new ExportFileNameChanged(f_objPSTWriter_onExportFileNameChanged);
                        fileWriter.OnExportDriveFull+=new ExportDriveFull(f_objPSTWriter_eOnDriveFull);
                        m_objFileWriterMgr = fileWriter;
                        break;
                }
                retValue = true;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "CreateBackupFile", ex);
                return false;
            }
            finally
            {
                p_strDllFullPathToLoad = null;
            }
            return retValue;
        }

        private void f_objPSTWriter_eOnDriveFull()
        {
            try
            {
                // Forwards the first drive-full report and then clears DiskFullContinue so repeats
                // are suppressed until it is set again. The flag read is the one on the current
                // m_objFileWriterMgr, which is not necessarily the writer that raised the event.
                if (eOnDriveFull != null && m_objFileWriterMgr.DiskFullContinue)
                {
                    m_objFileWriterMgr.DiskFullContinue = false;
                    eOnDriveFull.Invoke();
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "f_objPSTWriter_eOnDriveFull", ex);
            
            }
        }

        private void f_objPSTWriter_onExportFileNameChanged(ExportFileInfo p_objEptFileInfo)
        {
            // Passes the writer's rename details to listeners unchanged; errors in listeners are
            // logged.
            try
            {
                if (eFileNameChanged != null)
                    eFileNameChanged.Invoke(p_objEptFileInfo);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "f_objPSTWriter_onExportFileNameChanged", ex);
            }
        }

        private bool LoadTheWriterDLLFromXML()
        {

            // Reads SYSDLLPaths.xml next to the assembly and records the Name and Dll attributes
            // of every Writer element at any depth. The first occurrence of a name wins. A missing
            // file returns false; a missing attribute throws, keeps the entries added so far and
            // returns false. With XmlResolver set to null, external resources referenced by the
            // XML are not resolved.
            string connStr = string.Empty;
            XmlDocument doc = null;
            string xmlPath = string.Empty;
            try
            {
                xmlPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SYSDLLPaths.xml");
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadTheWriterDLLFromXML", "--->File Name = " + xmlPath);

                if (!File.Exists(xmlPath))
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, "LoadTheWriterDLLFromXML", "--->File Not Present");
                    return false;
                }

                doc = new XmlDocument();
                doc.XmlResolver = null;

                doc.Load(xmlPath);

                XmlNodeList writerList = doc.SelectNodes("//Writer");
                String name, p_strDLLName;
                foreach (XmlNode writerNode in writerList)
                {

                    name = writerNode.Attributes["Name"].Value;
                    p_strDLLName = writerNode.Attributes["Dll"].Value;
                    if (!m_objWriterDLLList.Contains(name))
                    {
                        m_objWriterDLLList.Add(name, p_strDLLName);
                        m_objExceptionLogger.LogError(CLASS_NAME, "LoadTheWriterDLLFromXML", "DLL = " + p_strDLLName);
                    }
                }

            }
            catch (Exception ex)
            {


                m_objExceptionLogger.LogError(CLASS_NAME, "LoadTheWriterDLLFromXML", ex);
                return false;
            }
            finally
            {

            }

            return true;
        }

        internal bool LoadTheReaderDLLFromXML()
        {

            // Same procedure as the writer catalog, reading Reader elements from
            // SYSReaderDLLPaths.xml into m_objReaderDLLList.
            string connStr = string.Empty;
            XmlDocument doc = null;
            string xmlPath = string.Empty;
            try
            {
                xmlPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SYSReaderDLLPaths.xml");
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadTheReaderDLLFromXML", "--->File Name = " + xmlPath);

                if (!File.Exists(xmlPath))
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, "LoadTheReaderDLLFromXML", "--->File Not Present");
                    return false;
                }

                doc = new XmlDocument();
                doc.XmlResolver = null;

                doc.Load(xmlPath);

                XmlNodeList writerList = doc.SelectNodes("//Reader");
                String name, p_strDLLName;
                foreach (XmlNode writerNode in writerList)
                {

                    name = writerNode.Attributes["Name"].Value;
                    p_strDLLName = writerNode.Attributes["Dll"].Value;
                    if (!m_objReaderDLLList.Contains(name))
                    {
                        m_objReaderDLLList.Add(name, p_strDLLName);
                        m_objExceptionLogger.LogError(CLASS_NAME, "LoadTheReaderDLLFromXML", "DLL = " + p_strDLLName);
                    }
                }

            }
            catch (Exception ex)
            {


                m_objExceptionLogger.LogError(CLASS_NAME, "LoadTheReaderDLLFromXML", ex);
                return false;
            }
            finally
            {

            }

            return true;
        }

        private object CreateWriterObject(OnWriteOutputFileFromUserName ee, string p_strDllFullPathToLoad)
        {
            // Builds CreateWriterParams in CREATE mode for the destination and loads the writer
            // through reflection. This happens only when the destination is not an existing file;
            // otherwise null is returned. Errors are logged and return null.
            object[] param = null;
            object o = null;
            try
            {
                param = new object[1];
                CreateWriterParams obj = new CreateWriterParams();
                obj.objMode = Mode.CREATE;

                obj.p_strPath = ee.DESTINATION_PATH;
                if (!System.IO.File.Exists(obj.p_strPath))
                {
                    // SizeLimit is first taken from MessageClass.FILE_SIZE_LIMIT, or 1 when that
                    // is empty; the assignment below then replaces it.
                    if (!string.IsNullOrEmpty(MessageClass.FILE_SIZE_LIMIT))
                        obj.SizeLimit = Convert.ToInt64(MessageClass.FILE_SIZE_LIMIT);
                    else
                        obj.SizeLimit = 1;
                    long pstsize = GetMaxPstSize(); 
                    m_objExceptionLogger.LogError(CLASS_NAME, "CreateWriterObject",pstsize+""); 

                    long FreeHDD = 104857600L;
                    // The GB figure from GetMaxPstSize less a 100 MiB margin, e.g. 15 gives 15 ×
                    // 1073741824 − 104857600 = 16001269760 bytes. pstsize is long, so the product
                    // does not overflow int.
                    obj.SizeLimit = ((pstsize * 1024) * 1024 * 1024 )- FreeHDD;
                    param[0] = obj;
                    o = LoadDllFromPathUsingReflection(p_strDllFullPathToLoad, param);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "CreateWriterObject", ex);
            }
            return o;
        }

        internal int GetOutlookVersion()
        {
            // Reads the default value of HKCR\Outlook.Application\CurVer (read as
            // "Outlook.Application.9" if unset) and maps the text after its last dot to a release
            // year. "10", "11", "12", "14", "15" and "16" give 2002, 2003, 2007, 2010, 2013 and
            // 2016; "9", any other value, a missing key or an error give 2000. Example:
            // "Outlook.Application.16" gives 2016.
            int iVersionNumber = 0;
            Microsoft.Win32.RegistryKey subKey = null;
            try
            {
                // Gets the version number of Outlook 
                subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Outlook.Application\\CurVer", false);

                if (subKey != null)
                {
                    string strVersion = subKey.GetValue("", "Outlook.Application.9").ToString();
                    subKey.Close();
                    //Remove "outlook.application."  
                    int i = strVersion.LastIndexOf(".");
                    if (!(i < 0))
                    {
                        strVersion = strVersion.Remove(0, (i + 1));
                        if (strVersion.Equals("9"))
                        {
                            //Outlook 2000 
                            iVersionNumber = 2000;
                        }
                        else if (strVersion.Equals("10"))
                        {
                            //Outlook XP 
                            return 2002;
                        }
                        else if (strVersion.Equals("11"))
                        {
                            //Outlook 2003 
                            return 2003;
                        }
                        else if (strVersion.Equals("12"))
                        {
                            //Outlook 2007 
                            return 2007;
                        }
                        else if (strVersion.Equals("14"))
                        {
                            //Outlook 2010 
                            return 2010;
                        }
                        else if (strVersion.Equals("15"))
                        {
                            //Outlook 2013 
                            return 2013;
                        }
                        else if (strVersion.Equals("16"))
                        {
                            //Outlook 2016 
                            return 2016;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The key is closed here as well because an exception can occur before the normal
                // Close call.
                if (subKey != null) subKey.Close();
                m_objExceptionLogger.LogError(CLASS_NAME, "GetOutlookVersion", ex);
            }
            return 2000;
        }

        public int GetMaxPstSize(){
            // Maps the year from GetOutlookVersion to a size in GB: 2000 and 2002 give 2, 2003 and
            // 2007 give 15, 2010 to 2016 give 45. Every value that method can return has a case,
            // so the starting 18 is returned only if the call throws.
            int maxpstsize = 18;
            try
            {
                switch (GetOutlookVersion())
                {
                    case 2000:
                        maxpstsize = 2;
                        break;
                    case 2002:
                        maxpstsize = 2;
                        break;
                    case 2003:
                        maxpstsize =15;
                        break;
                    case 2007:
                        maxpstsize = 15;
                        break;
                    case 2010:
                        maxpstsize = 45;
                        break;
                    case 2013:
                        maxpstsize = 45;
                        break;
                    case 2016:
                        maxpstsize = 45;
                        break;
                        
                }

               
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetMaxPstSize", ex);
            }
            finally
            {

            }
            return maxpstsize;
        }

        private object LoadDllFromPathUsingReflection(string p_strDLLFullPathToLoad, object[] p_objParams)
        {
            // Loads the assembly from the given path and scans its types for the first class that
            // inherits, at any depth, from a type named IWriterFactory and whose direct base type
            // is abstract. A new instance of it is created and its CreateInstance method is called
            // with p_objParams; that call's result is the writer. When no type matches, or loading
            // fails, null is returned after logging.
            System.Reflection.Assembly assemb = null;
            string Outcome = string.Empty;
            object invokedObj = null;
            try
            {

                if (!File.Exists(p_strDLLFullPathToLoad))
                {
                    return false;
                }
                assemb = System.Reflection.Assembly.LoadFrom(p_strDLLFullPathToLoad);
                Type[] types = assemb.GetTypes();
                foreach (Type t in types)
                {
                    if (!t.IsInterface && t.IsClass)
                    {
                        if (checkBaseType(t))
                        {
                            if (null != t.BaseType && t.BaseType.IsAbstract)
                            {
                                invokedObj = process(t, "CreateInstance", p_objParams);
                                return invokedObj;

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadDllFromPathUsingReflection", ex);
            }
            return invokedObj;
        }

        private object process(Type p_Type, string p_MethodName, object[] p_ParameterForMethod)
        {
            // Resolves p_MethodName by the runtime types of the arguments (a null argument leaves
            // its slot null), creates the type through its parameterless constructor and invokes
            // the method on that instance. Here the single CreateWriterParams argument selects
            // CreateInstance(CreateWriterParams). A missing method or constructor throws, is
            // logged, and gives null.
            Type[] param_types = null;
            MethodInfo methodInfo = null;
            ConstructorInfo ctorInfo = null;
            Type type = p_Type;
            object result = null;
            object invokedObj = null;
            int i = 0;
            try
            {
                param_types = new Type[p_ParameterForMethod.GetUpperBound(0) + 1];
                foreach (object myObject in p_ParameterForMethod)
                {
                    try
                    {
                        if (myObject != null)
                            param_types[i] = myObject.GetType();
                        i = i + 1;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                methodInfo = type.GetMethod(p_MethodName, param_types);
                ctorInfo = type.GetConstructor(System.Type.EmptyTypes);
                invokedObj = ctorInfo.Invoke(null);
                result = methodInfo.Invoke(invokedObj, p_ParameterForMethod);

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "process", ex);
            }
            finally
            {
                methodInfo = null;
                ctorInfo = null;
                invokedObj = null;
                type = null;
                param_types = null;
            }
            return result;
        }

        private bool checkBaseType(Type p_type)
        {
            // Walks the BaseType chain and returns true as soon as an ancestor's simple name is
            // exactly "IWriterFactory"; reaching a base named "object" (any case) or a null base
            // returns false. Only the name is compared, not the namespace.
            try
            {

                if (p_type != null)
                {
                    if (p_type.BaseType != null)
                    {
                        if (p_type.BaseType.Name.ToLower().CompareTo("object") != 0)
                        {
                            if (p_type.BaseType.Name.CompareTo("IWriterFactory") == 0)
                                return true;
                            return checkBaseType(p_type.BaseType);
                        }
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "checkBaseType", ex);
            }
            return false;
        }

        private bool WriteEntryAsEML(ref OnWriteEmailEntry ee)
        {
            // Appends the MIME text of ee.OBJ_CHILKUT_MAIL to the file named by
            // EML_WRITE_DESTINATION_PATH, creating it if needed. Paths over 230 characters keep
            // their folder, and the file name becomes its first 10 characters plus
            // "SysTrimmedFile" and the original extension. The changed path is written back into
            // ee. Example: "…\Quarterly report.eml" gives "…\Quarterly SysTrimmedFile.eml". A file
            // name shorter than 10 characters makes Substring throw, and the method returns false.
            bool bEMLCreatedorNot = false;
            string oldEMLName = string.Empty;
            string oldEMLPath = string.Empty;

            StreamWriter sw = null;
            #region File Writing Method
            {
                try
                {
                    if (ee.EML_WRITE_DESTINATION_PATH.Length > 230)
                    {
                        string newPath = ee.EML_WRITE_DESTINATION_PATH.Substring(0, ee.EML_WRITE_DESTINATION_PATH.LastIndexOf(@"\"));
                        string oldPath = ee.EML_WRITE_DESTINATION_PATH.Substring(ee.EML_WRITE_DESTINATION_PATH.LastIndexOf(@"\") + 1);
                        string ext = ee.EML_WRITE_DESTINATION_PATH.Substring(ee.EML_WRITE_DESTINATION_PATH.LastIndexOf("."));
                        oldPath = oldPath.Substring(0, 10) + "SysTrimmedFile" + ext;
                        newPath = newPath + @"\" + oldPath;
                        sw = new System.IO.StreamWriter(newPath, true);
                        ee.EML_WRITE_DESTINATION_PATH = newPath;
                    }
                    else
                    {
                        sw = new System.IO.StreamWriter(ee.EML_WRITE_DESTINATION_PATH, true);
                    }
                    sw.WriteLine(ee.OBJ_CHILKUT_MAIL.GetMime());
                    sw.Close();
                    bEMLCreatedorNot = true;
                }
                catch (Exception ex)
                {
                    m_objExceptionLogger.LogError(CLASS_NAME, "WriteEntryAsEML", ex);
                    return false;
                }
            }

            return bEMLCreatedorNot;
        }
        #endregion

        public bool WriteDocumentEntry() { return true; }

        /// <summary>
        /// Used to Write Calender Entries
        /// </summary>
        /// <param name="p_objWriteCalenderEntry"></param>
        /// <returns></returns>
        internal bool WriteCalenderEntry(OnWriteCalenderEntry p_objWriteCalenderEntry)
        {
            // Saves an iCalendar object as <sanitized name>.ics under the destination, choosing
            // another name while the file exists. In PST mode it then splits that file into one
            // ICS file per event and passes each to WriteEmailEntry as an appointment in
            // "Calendar\<name>", deleting each piece once written. The returned flag is the result
            // of the last write attempted.
            bool isWriteSuccessful = false;
            string strFileName = string.Empty;
            string strDestPath = string.Empty;
            iCalendar IcalEvenrtEntryWrite = null;
            string name = string.Empty;
            int index = 0;
            AppointmentItem objApp = null;
            Folder objFolder = null;
            int j = 0;
            try
            {
                #region created folder for calender entry
                objApp = new AppointmentItem();
                objFolder = new Folder();
                objFolder.m_FolderType = FolderType.Calendar;
                objFolder.m_folderPath = "Calendar";
                objFolder.m_strFolderName = "Calendar";
                strFileName = p_objWriteCalenderEntry.FILE_NAME;
                // Outside PST mode the folder simply carries the file name; the PST branch later
                // replaces its path with "Calendar\<name>".
                objFolder.m_folderPath = strFileName;
                objFolder.m_strFolderName = strFileName;


                strDestPath = p_objWriteCalenderEntry.DESTINATION_PATH;
                IcalEvenrtEntryWrite = p_objWriteCalenderEntry.CAL_ENTRY_WRITE;


                if (!Directory.Exists(strDestPath))
                    Directory.CreateDirectory(strDestPath);

                #region "File path and writing file in disk"
                iCalendarSerializer serializer = new iCalendarSerializer();
                string strIcsFilePath = "";

                // RemoveInvalidChar replaces nine path characters with '_'. A null name makes it
                // return null, which leads to the cal_Big_path.ics fallback. The sanitized name is
                // written back to the request so the caller can see the name used.
                strIcsFilePath = RemoveInvalidChar(strFileName);
                p_objWriteCalenderEntry.FILE_NAME = strIcsFilePath;
                // Names of 230 characters or more are not used; the calendar is saved as
                // cal_Big_path.ics instead.
                if (!string.IsNullOrEmpty(strIcsFilePath) && strIcsFilePath.Length < 230) strIcsFilePath = strDestPath + "\\" + strIcsFilePath + ".ics";
                else
                {
                    strIcsFilePath = strDestPath + "\\cal_Big_path.ics";
                }
                if ((strDestPath + "\\" + strIcsFilePath).Length > 244)
                {
                    strIcsFilePath = strDestPath + "\\cal_Big_path.ics";
                    m_objExceptionLogger.LogError(CLASS_NAME, "WriteCalenderEntry", " **********************longFilePath truncate**************************");
                }
                // Collision suffixes build up on the name, e.g. "Work" becomes "Work_0", then
                // "Work_0_1". Fallback names take the already incremented index, e.g.
                // "cal_Big_path(1).ics".
                while (File.Exists(strIcsFilePath))
                {
                    strFileName = strFileName + "_" + index++;
                    strIcsFilePath = RemoveInvalidChar(strFileName);
                    p_objWriteCalenderEntry.FILE_NAME = strIcsFilePath;
                    if (!string.IsNullOrEmpty(strIcsFilePath) && strIcsFilePath.Length < 230)
                    {
                        strIcsFilePath = strDestPath + "\\" + strIcsFilePath + ".ics";
                    }
                    else
                    {
                        strIcsFilePath = strDestPath + "\\cal_Big_path(" + index + ").ics";
                    }
                    if ((strDestPath + "\\" + strIcsFilePath).Length > 244)
                    {
                        strIcsFilePath = strDestPath + "\\cal_Big_path(" + index + ").ics";
                        m_objExceptionLogger.LogError(CLASS_NAME, "WriteCalenderEntry", "\n **********************longFilePath truncate**************************");
                    }
                }

                //strIcsFilePath must contain full path including filename(works using unc paths also).
                try
                {
                    // The serializer writes straight to the full file path; a failure only sets
                    // the result to false, and the PST branch below still runs.
                    serializer.Serialize(IcalEvenrtEntryWrite, strIcsFilePath);

                    isWriteSuccessful = true;
                }
                catch (Exception ex)
                {
                    isWriteSuccessful = false;
                }

                #endregion

                #endregion
                if (p_objWriteCalenderEntry.IsPSt)
                {
                    // strFileName includes any collision suffix added above, so the PST folder
                    // name matches the ICS file name actually written.
                    objFolder.m_folderPath = (@"Calendar" + "\\" + strFileName);
                    objFolder.m_strFolderName = strFileName;
                    string strDestination = strDestPath + "\\" + strFileName;
                    j = 1;
                    string strNewDestination = strDestination;
                    while (Directory.Exists(strNewDestination))
                    {
                        strNewDestination = strFileName + "(" + j + ")";

                        j++;
                    }
                    Directory.CreateDirectory(strNewDestination);


                    // readICS writes the events as 1.ics, 2.ics and so on into strDestination and
                    // returns their paths in order.
                    ArrayList writeFiles = readICS(strIcsFilePath, strDestination);
                    // The folder must be registered before the loop because WriteEntryAsPST only
                    // writes into folders found in m_objAddedFolderList.
                    bool _return = writeFolder(objFolder);
                    foreach (string icsFiles in writeFiles)
                    {
                        if (File.Exists(icsFiles))
                        {
                            // One AppointmentItem instance is reused; only its ICSPath changes per
                            // piece, and the item goes to the writer before the next change.
                            objApp.ICSPath = icsFiles;
                            objApp.m_objIPMClassType = IPMClassType.IPMAppointment;
                            CreateParams objCreateParams = new CreateParams();
                            // DestinationFileNameWithoutExtension and the output type come from
                            // the run set up by CreateBackupFile, not from the calendar request.
                            objCreateParams.DestinationFileNameWithoutExtension = m_strFileName;
                            objCreateParams.objGenericMsgItem = objApp;
                            OnWriteEmailEntry obwemail = new OnWriteEmailEntry(objApp, m_strDestinationPath, m_strOutPutFileType);
                            obwemail.CREATE_PARAMS_FOR_SINGLE_ITEM = objCreateParams;
                            obwemail.SYS_FOLDER = objFolder;

                            isWriteSuccessful = WriteEmailEntry(obwemail);
                            if (isWriteSuccessful)
                            {
                                try
                                {
                                    // Pieces are deleted only after a successful write, so failed
                                    // ones stay on disk; delete errors are logged and the loop
                                    // continues.
                                    File.Delete(icsFiles);
                                }
                                catch (Exception e)
                                {
                                    m_objExceptionLogger.LogError(CLASS_NAME, "WriteCalenderEntry", e.Message + e.StackTrace + "\nerror in deleting ics");
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Free space is checked on the calendar destination's drive before logging.
                string MemPath = Path.GetPathRoot(strDestPath);
                DriveInfo f_objMemory = new DriveInfo(MemPath);
                float fd = f_objMemory.AvailableFreeSpace / 1048576;
                if (fd < 10)
                {
                    if (eOnDriveFull != null)
                        eOnDriveFull.Invoke();
                }
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteCalenderEntry", ex.Message + ex.StackTrace + "\n");
            }
            finally
            {
                strFileName = null;
                strDestPath = null;
                IcalEvenrtEntryWrite = null;
            }
            return isWriteSuccessful;
        }

        internal bool Release(bool p_isPSt)
        {
            // Releases only the current m_objFileWriterMgr and only when p_isPSt is true; other
            // writers stored in m_UserNWriterObj are not released here. Returns true only when
            // Release completed.
            bool isWriteSuccessful = false;
            try
            {
                if (p_isPSt)
                {
                    m_objFileWriterMgr.Release();
                    isWriteSuccessful = true;
                }

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "Release", ex);

            }
            return isWriteSuccessful;
        }
        private ArrayList readICS(string p_Path, string f_DestPath)
        {
            // Splits an ICS file into single-event files named 1.ics, 2.ics, and so on under
            // f_DestPath. The first piece copies every line from the start up to the first
            // END:VEVENT, so it keeps the original calendar header and anything before the event.
            // Each later piece gets a fixed BEGIN:VCALENDAR/VERSION/PRODID header plus the lines
            // up to the next END:VEVENT, and every piece is closed with END:VEVENT and
            // END:VCALENDAR. Example: two events give 1.ics and 2.ics; reaching END:VCALENDAR
            // creates and deletes a third file and ends the loop.
            int i = 1;
            ArrayList icsFiles = new ArrayList();
            StreamReader sr = null;
            StreamWriter sw = null;
            string filecopy = string.Empty;
            string s = string.Empty;
            string dest = string.Empty; ;
            try
            {
                dest = f_DestPath + '\\' + i + ".ics";
                sr = new StreamReader(p_Path);
                sw = new StreamWriter(dest);
                s += sr.ReadLine();
                // Lines are compared exactly, so an END:VEVENT with different case or trailing
                // spaces is not recognised. If the file has no END:VEVENT, ReadLine eventually
                // returns null, the comparison throws, and the inner catch ends the loop with what
                // was gathered.
                while (!s.Equals("END:VEVENT"))
                {
                    try
                    {
                        filecopy = filecopy + s + '\r' + '\n';

                        s = sr.ReadLine();
                    }
                    catch (Exception ex4)
                    {
                        m_objExceptionLogger.LogError(CLASS_NAME, "readICSreading ics file", ex4);
                        break;
                    }
                }
                filecopy = filecopy + "END:VEVENT" + '\r' + '\n';
                filecopy = filecopy + "END:VCALENDAR" + '\r' + '\n';


                // WriteLine adds one more line break after the closing END:VCALENDAR.
                sw.WriteLine(filecopy);
                sw.Flush();
                sw.Close();
                filecopy = string.Empty;

                string temp = i + ".ics";

                icsFiles.Add(dest);
                i = i + 1;

                while (!sr.EndOfStream)
                {
                    try
                    {
                        filecopy = string.Empty;
                        dest = f_DestPath + '\\' + i + ".ics";
                        sw = new StreamWriter(dest);


                        s = string.Empty;
                        filecopy = filecopy + "BEGIN:VCALENDAR" + '\r' + '\n';
                        filecopy = filecopy + "VERSION:2.0" + '\r' + '\n';
                        filecopy = filecopy + "PRODID:-//ddaysoftware.com//NONSGML DDay.iCal 1.0//EN)" + '\r' + '\n';

                        s += sr.ReadLine();
                        // Stops at the next event end, or at END:VCALENDAR when no events remain.
                        while (!s.Equals("END:VEVENT") && !s.Equals("END:VCALENDAR"))
                        {
                            filecopy = filecopy + s + '\r' + '\n';

                            s = sr.ReadLine();
                        }
                        // The trailing calendar close has no event left, so the piece already
                        // opened for it is closed and deleted, and splitting ends.
                        if (s.Equals("END:VCALENDAR"))
                        {
                            sw.Close();
                            File.Delete(dest);
                            break;
                        }
                        filecopy = filecopy + "END:VEVENT" + '\r' + '\n';
                        filecopy = filecopy + "END:VCALENDAR" + '\r' + '\n';





                        sw.WriteLine(filecopy);
                        sw.Flush();
                        sw.Close();
                        temp = i + ".ics";
                        icsFiles.Add(dest);
                        i = i + 1;
                    }
                    catch (Exception ex)
                    {
                        m_objExceptionLogger.LogError(CLASS_NAME, "readICS", ex);
                    }
                }
            }
            catch (Exception ex1)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "readICS", ex1);
            }
            finally
            {
                // Both streams are closed here, so an early exception does not leave the source or
                // the current piece open.
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                    sr = null;
                }
                if (sw != null)
                {
                    sw.Close();
                    sw = null;
                }
            }
            return icsFiles;

        }
        #region "application specific function"
        private bool CreateOutPutFolder(string p_ActiveDirectoryPath, string p_AppendPath, ref string p_newPath)
        {

            // Sets p_newPath to base + "\" + part. It returns false when that folder already
            // exists (p_newPath is still set) or creation fails, and true only when it created the
            // folder.
            try
            {
                p_newPath = p_ActiveDirectoryPath + "\\"+ p_AppendPath; 
                if (Directory.Exists(p_newPath))
                {
                    return false;
                }
                Directory.CreateDirectory(p_newPath);

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "CreateOutPutFolder", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Removes Invaild Char From String
        /// </summary>
        /// <param name="strString">string</param>
        /// <returns>string</returns>
        public static string RemoveInvalidChar(string strString)
        {
            // Replaces the nine characters / \ : * ? " < > | with '_', e.g. "Team: Q1/Q2" gives
            // "Team_ Q1_Q2". Other characters, including control characters, are kept. A null
            // input throws on the first Contains call, and the method returns null.
            try
            {
                {
                    if (strString.Contains("/"))
                    {
                        strString = strString.Replace("/", "_");
                    }
                    if (strString.Contains(@"\"))
                    {
                        strString = strString.Replace(@"\", "_");
                    }
                    if (strString.Contains(":"))
                    {
                        strString = strString.Replace(":", "_");
                    }

                    if (strString.Contains("*"))
                    {
                        strString = strString.Replace("*", "_");
                    }

                    if (strString.Contains("?"))
                    {
                        strString = strString.Replace("?", "_");
                    }
                    if (strString.Contains("\""))
                    {
                        strString = strString.Replace("\"", "_");
                    }


                    if (strString.Contains("<"))
                    {
                        strString = strString.Replace("<", "_");
                    }

                    if (strString.Contains(">"))
                    {
                        strString = strString.Replace(">", "_");
                    }


                    if (strString.Contains("|"))
                    {
                        strString = strString.Replace("|", "_");
                    }

                    return strString;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion

    }
}

/*
 * Writes downloaded Gmail messages (Chilkat.Email objects) to local storage in one of two forms:
 * individual .eml files under Profile/<account>/<run folder>/<mail folder> directories, or items
 * inside Outlook PST files through Redemption RDO. Folder labels are sanitized and split on '/',
 * and each segment is shortened to 20 characters before it becomes a directory or PST folder path.
 * After each save, the message's log row is marked through DataAccessManager as either saved or
 * errored, and errors also raise ObjectHolder.ERRORCOUNT. For PST export, createPST must run
 * first, because it opens the session, store and root folder that saveEMLToPST, findFolder and
 * splitNewPST share. PST files that reach 20 GB are rolled over into numbered files.
 */
using System;
using System.IO;
using GMailBackup.DataSource;
using GMailBackup.Common;
using System.Text;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;
using Redemption;

namespace GMailBackup
{
    /// <summary>
    /// Holds PST session state across calls, so a whole PST export run works through one instance.
    /// </summary>
    class ExportManager
    {
        /// <summary>
        /// Used by updateLog and updateErrorLog to change the STATUS of log rows and to insert
        /// error rows.
        /// </summary>
        DataAccessManager m_objDAM;

        /// <summary>
        /// The logger is obtained under the Program type, so entries from this class appear under
        /// that logger's name; logException writes all of its output through it.
        /// </summary>
        protected static readonly log4net.ILog m_log =
          log4net.LogManager.GetLogger(typeof(Program));

        internal delegate void OnDisplayProgress();
        internal static event OnDisplayProgress DisplayProgress;


        /// <summary>
        /// Starts with no PST session or store; createPST or splitNewPST must fill them before any
        /// PST save.
        /// </summary>
        public ExportManager()
        {
            m_objDAM = new DataAccessManager();
            m_RDOSessionForDest = null;
            g_RDOPstStoreDest = null;
            splitCount = 0;
        }

        /// <summary>
        /// Scratch values overwritten by SaveEmptyFolder, SaveEML and generateTempEMLPath; they
        /// carry no meaning between calls.
        /// </summary>
        string newFileName;
        string newPath;

        /// <summary>
        /// The current destination PST session, store and IPM root folder. createPST and
        /// splitNewPST replace these, and findFolder starts every lookup from g_RDOFolderDest.
        /// </summary>
        RDOSession m_RDOSessionForDest;
        RDOPstStore g_RDOPstStoreDest;
        RDOFolder g_RDOFolderDest;


        /// <summary>
        /// Method to save empty folder structure when corresponding folder is empty
        /// </summary>
        public void SaveEmptyFolder(string fname, int intYr, string activeDir, string accountName, string backupType, string downloadStartTimeFolderName)
        {
            // Characters that are invalid or awkward in Windows paths become underscores, while
            // '/' is kept because it separates nested labels below. The last Replace deletes each
            // pair of adjacent spaces, so 'a   b' becomes 'a b'.
            fname = fname.Replace("@", "_");
            fname = fname.Replace("&", "_");
            fname = fname.Replace(":", "_");
            fname = fname.Replace("*", "_");
            fname = fname.Replace("?", "_");
            fname = fname.Replace("<", "_");
            fname = fname.Replace(">", "_");
            fname = fname.Replace("|", "_");
            fname = fname.Replace("'", "_");
            fname = fname.Replace("\n", "_");
            fname = fname.Replace("\t", "_");
            fname = fname.Replace(";", "_");
            fname = fname.Replace("\\", "_");
            fname = fname.Replace("\"", "_");
            fname = fname.Replace("  ", string.Empty);

            // Example: 'Work/ClientProjectsArchive2021' splits into two segments. The second is 25
            // characters long and becomes 'ClientProjectsArchiv~', which is its first 20
            // characters plus '~'.
            string[] folderNames = fname.Split(new char[] { '/' });
            int nestingLevel = folderNames.Length;
            if(nestingLevel > 1)
            {
                int i = 0;
                foreach (string singleFolderName in folderNames)
                {
                    try
                    {
                        if (singleFolderName.Length > 20)
                        {
                            try
                            {
                                folderNames[i] = singleFolderName.Substring(0, 20);
                                folderNames[i] = folderNames[i] + "~";
                            }
                            catch (Exception ex) { }
                        }
                        // The index advances inside the try, so each slot of folderNames stays
                        // aligned with the segment being examined.
                        i++;
                    }
                    catch (Exception ex)
                    {
                        logException("foreach (string singleFolderName in folderNames)", ex);
                    }
                }
                // Rejoining with '/' and dropping the trailing separator restores the nested
                // label, which Path.Combine and CreateDirectory later turn into nested directories
                // on Windows.
                StringBuilder joinedFolderNames = new StringBuilder();
                foreach (string s in folderNames)
                {
                    joinedFolderNames.Append(s);
                    joinedFolderNames.Append('/');
                }
                joinedFolderNames.Remove(joinedFolderNames.Length - 1, 1);
                fname = joinedFolderNames.ToString();
            }
            else
            {
                // A single-level name is cut to 20 characters with no '~' marker, unlike the
                // nested case and unlike SaveEML.
                if (fname.Length > 20)
                {
                    try
                    {
                        fname = fname.Substring(0, 20);
                    }
                    catch (Exception ex)
                    {
                        logException("fname.Length > 20", ex);
                    }
                }
            }

            // Names that sanitizing left empty or blank in these exact forms get a placeholder, so
            // the directory still has a name.
            if (fname == "" || fname == " " || fname == "  " || fname == "     ")
            {
                fname = "No Folder Name";
            }

            // Builds activeDir/Profile/accountName/downloadStartTimeFolderName/fname and creates
            // each level; CreateDirectory does nothing for levels that already exist. Failures are
            // only logged, so callers get no signal.
            try
            {
                newPath = Path.Combine(activeDir, "Profile");

                Directory.CreateDirectory(newPath);

                newFileName = accountName;

                newPath = Path.Combine(newPath, newFileName);

                Directory.CreateDirectory(newPath);

                // Both backup types produce the same run-folder layout under the account
                // directory.
                if (backupType == "INCREMENTAL")
                {
                    newFileName = downloadStartTimeFolderName;

                    newPath = Path.Combine(newPath, newFileName);

                    Directory.CreateDirectory(newPath);
                }
                else
                {
                    newFileName = downloadStartTimeFolderName;

                    newPath = Path.Combine(newPath, newFileName);

                    Directory.CreateDirectory(newPath);
                }

                newFileName = fname;

                newPath = Path.Combine(newPath, newFileName);

                Directory.CreateDirectory(newPath);

            }
            catch (Exception ex)
            {
                logException("SaveEmptyFolder", ex);
            }
        }


        /// <summary>
        /// Method to save EML mail into respected structure
        /// </summary>
        internal bool SaveEML(Chilkat.Email email, int Year, string Path, string folderName, int f_logID, string activeDir, string accountName, string backupType, string downloadStartTimeFolderName, bool ISRESUME, out string finalPath)
        {
            // finalPath is set as soon as the mail-folder directory is known, so the caller
            // receives it even if writing the file fails later. flag turns true only after the
            // file is written and the log row is updated.
            finalPath = null;
            bool flag = false;

            try
            {
                string mimeMailContent = email.GetMime();

                Year = email.EmailDate.Year;

                // The Path argument is rebuilt here from activeDir, giving
                // activeDir/Profile/accountName/downloadStartTimeFolderName/<folder>.
                Path = System.IO.Path.Combine(activeDir, "Profile");

                Directory.CreateDirectory(Path);

                newFileName = accountName;

                Path = System.IO.Path.Combine(Path, newFileName);

                Directory.CreateDirectory(Path);

                newFileName = downloadStartTimeFolderName;

                Path = System.IO.Path.Combine(Path, newFileName);

                // On resume the run directory is not created here; the CreateDirectory for the
                // full mail-folder path below still creates any missing level.
                if (!ISRESUME)
                {
                    Directory.CreateDirectory(Path);
                }

                // The folder label gets the same sanitizing and per-segment shortening as in
                // SaveEmptyFolder.
                newFileName = folderName;

                newFileName = newFileName.Replace("@", "_");
                newFileName = newFileName.Replace("&", "_");
                newFileName = newFileName.Replace(":", "_");
                newFileName = newFileName.Replace("*", "_");
                newFileName = newFileName.Replace("?", "_");
                newFileName = newFileName.Replace("<", "_");
                newFileName = newFileName.Replace(">", "_");
                newFileName = newFileName.Replace("|", "_");
                newFileName = newFileName.Replace("'", "_");
                newFileName = newFileName.Replace("\n", "_");
                newFileName = newFileName.Replace("\t", "_");
                newFileName = newFileName.Replace(";", "_");
                newFileName = newFileName.Replace("\\", "_");
                newFileName = newFileName.Replace("\"", "_");
                newFileName = newFileName.Replace("  ", string.Empty);

                string[] folderNames = newFileName.Split(new char[] { '/' });
                int nestingLevel = folderNames.Length;

                if (nestingLevel > 1)
                {
                    int i = 0;
                    foreach (string singleFolderName in folderNames)
                    {
                        if (singleFolderName.Length > 20)
                        {
                            try
                            {
                                folderNames[i] = singleFolderName.Substring(0, 20);
                                folderNames[i] = folderNames[i] + "~";
                            }
                            catch (Exception ex) { }
                        }
                        i++;
                    }
                    StringBuilder joinedFolderNames = new StringBuilder();
                    foreach (string s in folderNames)
                    {
                        joinedFolderNames.Append(s);
                        joinedFolderNames.Append('/');
                    }
                    joinedFolderNames.Remove(joinedFolderNames.Length - 1, 1);
                    newFileName = joinedFolderNames.ToString();
                }
                else
                {
                    // Here a single-level name over 20 characters is cut and marked with '~', so a
                    // 25-character label becomes 21 characters.
                    if (newFileName.Length > 20)
                    {
                        newFileName = newFileName.Substring(0, 20) + "~";
                    }
                }

                Path = System.IO.Path.Combine(Path, newFileName);
                finalPath = Path;
                // Both branches create the directory, so resumed and fresh runs behave alike at
                // this step.
                if (!ISRESUME)
                {
                    Directory.CreateDirectory(Path);
                }
                else
                {
                    Directory.CreateDirectory(Path);
                }


                string subjectName;
                // Subject sanitizing also replaces '/', because the subject becomes a single file
                // name and not a nested path.
                subjectName = email.Subject.ToString();
                if (subjectName == "")
                {
                    subjectName = "(No Subject)";
                }
                subjectName = subjectName.Replace("\\", "_");
                subjectName = subjectName.Replace("\"", "_");
                subjectName = subjectName.Replace("@", "_");
                subjectName = subjectName.Replace("/", "_");
                subjectName = subjectName.Replace("&", "_");
                subjectName = subjectName.Replace(":", "_");
                subjectName = subjectName.Replace("*", "_");
                subjectName = subjectName.Replace("?", "_");
                subjectName = subjectName.Replace("<", "_");
                subjectName = subjectName.Replace(">", "_");
                subjectName = subjectName.Replace("|", "_");
                subjectName = subjectName.Replace("'", "_");
                subjectName = subjectName.Replace("\n", "_");
                subjectName = subjectName.Replace("\t", "_");
                subjectName = subjectName.Replace(";", "_");
                subjectName = subjectName.Replace("  ", string.Empty);

                // Subjects longer than 100 characters keep their first 100 characters plus '~'.
                if (subjectName.Length > 100)
                {
                    subjectName = subjectName.Substring(0, 100) + "~";
                }

                newFileName = subjectName + ".eml";

                // generateFilePath picks a name that does not collide, so two messages with the
                // same subject are both kept.
                Path = generateFilePath(Path, newFileName);

                int len = Path.Length;

                // Paths over 255 characters are shortened by trimming the subject. Example: with a
                // 200-character directory, keepLength = 250 - 200 - 1 - 4 = 45, so the subject is
                // cut to 45 characters; the 1 accounts for the separator. Math.Max stops a
                // negative length when the directory alone is too long.
                if (Path.Length > 255)
                {
                    string dirPath = System.IO.Path.GetDirectoryName(Path);
                    int keepLength = 250 - dirPath.Length - 1 - ".eml".Length;
                    Path = generateFilePath(dirPath, subjectName.Substring(0, Math.Max(0, Math.Min(keepLength, subjectName.Length))) + ".eml");
                }

                // Opened in append mode, but generateFilePath chose a name that did not exist, so
                // each message normally gets its own file holding its full MIME text.
                StreamWriter writer = new StreamWriter(Path, true);

                writer.WriteLine(email.GetMime());
                writer.Close();

                // The log row is marked saved only after the file is closed; any exception before
                // this point marks the row as an error instead.
                updateLog(f_logID);

                flag = true;
            }
            catch (Exception ex)
            {
                updateErrorLog(f_logID, ex);
            }
            return flag;
        }

        /// <summary>
        /// Returns f_path/f_subject if that file does not exist; otherwise returns the first free
        /// name with a counter suffix. With 'Hello.eml' present, it tries 'Hello_0.eml', then
        /// 'Hello_1.eml', and so on. Every '.eml' occurrence is stripped before the suffix is
        /// added, and the loop has no upper limit.
        /// </summary>
        public string generateFilePath(string f_path, string f_subject)
        {
            string path = null;
            try
            {
                path = Path.Combine(f_path, f_subject);
                if (File.Exists(path))
                {
                    for (int t = 0; ; t++)
                    {
                        try
                        {
                            string tmpSubject;
                            tmpSubject = f_subject.Replace(".eml", "");
                            tmpSubject = tmpSubject + "_" + t.ToString() + ".eml";

                            path = Path.Combine(f_path, tmpSubject);
                            if (File.Exists(path))
                            {

                            }
                            else
                            {
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            logException("generateFilePath", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logException("generateFilePath:out", ex);
            }
            return path;
        }

        /// <summary>
        /// Sets the log row's STATUS to 'Error(Saving)', records the exception message and stack
        /// trace as an error row, and increments the shared ObjectHolder.ERRORCOUNT. If either
        /// database call throws, the counter is not incremented and only the log file records the
        /// problem.
        /// </summary>
        public void updateErrorLog(int f_logID, Exception ex)
        {
            try
            {
                string[] columnNames = { "[STATUS]" };
                string[] columnValues = { "Error(Saving)" };

                int result = m_objDAM.updateLogDetail(columnNames, columnValues, f_logID);

                string[] columnNamesForError = { "LOGID", "ERRORTYPE", "ERRORTEXT", "STACKTRACE" };
                string[] columnValuesForError = { f_logID.ToString(), "Error(Saving)", ex.Message.ToString(), ex.StackTrace.ToString() };

                int errorLogResult = m_objDAM.InsertErrorDetail(columnNamesForError, columnValuesForError, true);

                ObjectHolder.ERRORCOUNT = ObjectHolder.ERRORCOUNT + 1;
            }
            catch (Exception logEx)
            {
                logException("updateLog", logEx);
            }
        }


        /// <summary>
        /// Method to update log table status
        /// </summary>
        public void updateLog(int f_logID)
        {
            // Sets STATUS to 'SavedSuccessfully'. Failures are logged and not rethrown, so the
            // caller still reports success.
            try
            {
                string[] columnNames = { "[STATUS]" };
                string[] columnValues = { "SavedSuccessfully" };

                int result = m_objDAM.updateLogDetail(columnNames, columnValues, f_logID);
            }
            catch (Exception ex)
            {
                logException("updateLog", ex);
            }
        }


        /// <summary>
        /// Method to create destination PST
        /// </summary>
        public void createPST(string f_fileName, bool ISRESUME)
        {
            // With ISRESUME, the existing PST is opened so earlier messages are kept. Otherwise,
            // any file at f_fileName is deleted and a fresh store is created under
            // ObjectHolder.PROFILENAME, then ValidateIPMTree runs on it. In both cases
            // g_RDOFolderDest becomes the IPM root that findFolder builds under. Errors are only
            // logged, which leaves the earlier field values in place.
            if (ISRESUME)
            {
                try
                {
                    m_RDOSessionForDest = new RDOSession();
                    this.g_RDOPstStoreDest = m_RDOSessionForDest.LogonPstStore(f_fileName, 2, null);
                    this.g_RDOFolderDest = g_RDOPstStoreDest.IPMRootFolder;
                }
                catch (Exception ex)
                {
                    logException("createPST:ISRESUME", ex);
                }
            }
            else
            {
                // The session is created outside the try, so a failure while constructing it
                // propagates to the caller.
                m_RDOSessionForDest = new RDOSession();
                try
                {
                    //delete existing pst file
                    FileInfo fileInfo = new FileInfo(f_fileName);
                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                    }
                    if (m_RDOSessionForDest == null)
                        return;
                    g_RDOPstStoreDest = m_RDOSessionForDest.LogonPstStore(f_fileName, 1, ObjectHolder.PROFILENAME, null);
                    g_RDOPstStoreDest.ValidateIPMTree();

                    this.g_RDOFolderDest = g_RDOPstStoreDest.IPMRootFolder;
                }
                catch (Exception ex)
                {
                    logException("createPST:ISRESUME", ex);
                }
            }
        }

        /// <summary>
        /// Method to save EML to PST
        /// </summary>
        public bool saveEMLToPST(Chilkat.Email email, string folderName, int f_logID, string pstFileName, out string NewPstFileName)
        {
            // NewPstFileName starts as the given file and changes only when a rollover happens, so
            // the caller can continue with the new file.
            NewPstFileName = pstFileName;

            bool flag = false;
            try
            {
                // Loops until the current PST is below the size limit. Each pass either saves and
                // breaks, or rolls over to a new file and checks that file.
                while (true)
                {
                    FileInfo file = new FileInfo(pstFileName);
                    // Integer division yields whole gigabytes, truncated, so a 19.9 GB file counts
                    // as 19 and is still written to. If the file is missing, Length throws; the
                    // outer catch logs it and the method returns false.
                    double pstSizeInGB = (file.Length) / (1024 * 1024 * 1024);
                    if (pstSizeInGB < 20)
                    {
                        try
                        {
                            RDOFolder rdoFolder = null;
                            // A null email only makes sure the folder path exists in the PST. In
                            // that case flag stays false and no log row is updated.
                            if (email == null)
                            {
                                try
                                {
                                    if (folderName != null)
                                    {
                                        rdoFolder = findFolder(folderName);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    logException("saveEMLToPST: email == null", ex);
                                }


                            }
                            else
                            {


                                try
                                {
                                    //Creating Temporarly EML file in order to read it with Redemption RDO
                                    string tempFilePath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

                                    // The message is staged as a GUID-named .eml file beside the
                                    // executable. It is then imported into a new mail item in the
                                    // resolved folder and saved.
                                    string mstrTempFile = generateTempEMLPath(email, tempFilePath);

                                    //Rearch destination pst file with the help of Redemption RDO
                                    rdoFolder = findFolder(folderName);


                                    string strSubject;
                                    strSubject = email.Subject;

                                    ////Saving temporarly created EML file to destination pst file
                                    Redemption.RDOMail msg = rdoFolder.Items.Add(Redemption.rdoItemType.olMailItem);

                                    msg.Import(mstrTempFile, 0x400);
                                    msg.Save();

                                    //Deleting tenmporarly created EML file from EML file location
                                    File.Delete(mstrTempFile);

                                    //Update log-table status to export successfully
                                    updateLog(f_logID);
                                    flag = true;
                                }
                                catch (System.Exception ex)
                                {
                                    // Any failure in staging, folder lookup, import or save marks
                                    // the log row as an error.
                                    flag = false;
                                    //Update log-table status to error
                                    updateErrorLog(f_logID, ex);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            logException("saveEMLToPST", ex);
                        }
                        break;
                    }
                    else
                    {
                        try
                        {
                            // Rollover name: the last four characters, expected to be '.pst', are
                            // replaced, so 'backup.pst' with splitCount 0 becomes 'backup_0.pst',
                            // then 'backup_1.pst'. splitCount belongs to the instance, so
                            // numbering restarts with a new ExportManager.
                            string newPst = pstFileName.Remove(pstFileName.Length - 4, 4) + "_" + this.splitCount + ".pst";
                            NewPstFileName = newPst;
                            this.splitCount = this.splitCount + 1;
                            this.splitNewPST(newPst);
                            pstFileName = newPst;
                        }
                        catch (Exception ex)
                        {
                            logException("saveEMLToPST:split", ex);
                            // If the rollover fails, the loop stops and the message is not saved.
                            break;
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                logException("saveEMLToPST", ex);
            }
            return flag;
        }

        /// <summary>
        /// Counts the rollovers made by this instance and supplies the numeric suffix for the next
        /// split file.
        /// </summary>
        int splitCount = 0;
        /// <summary>
        /// Replaces the session, store and root folder with a newly created PST at f_fileName,
        /// deleting any existing file first. Unlike createPST, it passes a fixed display name and
        /// does not call ValidateIPMTree.
        /// </summary>
        public void splitNewPST(string f_fileName)
        {
            m_RDOSessionForDest = new RDOSession();
            try
            {
                //delete existing pst file
                FileInfo fileInfo = new FileInfo(f_fileName);
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }
                if (m_RDOSessionForDest == null)
                    return;
                g_RDOPstStoreDest = m_RDOSessionForDest.LogonPstStore(f_fileName, 1, "PrinoVex Gmail Backup", null);
                this.g_RDOFolderDest = g_RDOPstStoreDest.IPMRootFolder;
            }
            catch (Exception ex)
            {
                logException("splitNewPST", ex);
            }
        }

        /// <summary>
        /// Walks the '/'-separated path from the PST root and tries to create each segment as a new
        /// folder. When Add throws, the segment is unescaped ('%2F' to '/', '%5C' to '\', '%25' to
        /// '%') and matched case-insensitively against existing subfolders; the match becomes the
        /// container. Empty segments, such as one from a leading '/', are skipped. Returns the last
        /// folder reached, or null if no segment resolved.
        /// </summary>
        private RDOFolder findFolder(string f_strSourceFolderPath)
        {
            RDOFolder objSubFolder = null;
            RDOFolder objSubFolder2 = null;
            RDOFolder objContainerFolder = null;
            string[] astrFolders = null;
            string strSubFolderName;
            string unescSubFolderName;

            astrFolders = f_strSourceFolderPath.Split(new Char[] { '/' });

            objContainerFolder = this.g_RDOFolderDest;
            strSubFolderName = null;
            unescSubFolderName = null;

            for (int t = 0; t < astrFolders.Length; t++)
            {
                try
                {
                    if (astrFolders[t].Length == 0)
                    {
                        continue;
                    }
                    else
                    {
                        unescSubFolderName = null;

                        strSubFolderName = astrFolders[t];
                        // A successful Add leaves unescSubFolderName null, which the check at the
                        // end of the loop uses to descend into the new folder.
                        objSubFolder = objContainerFolder.Folders.Add(strSubFolderName, rdoDefaultFolders.olFolderInbox);
                    }
                }
                catch (Exception)
                {
                    // If no existing folder matches, the container and objSubFolder stay
                    // unchanged, so later segments are placed under the previous level.
                    unescSubFolderName = astrFolders[t].Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");
                    foreach (RDOFolder subFolder in objContainerFolder.Folders)
                    {
                        if (subFolder.Name.ToLower() == unescSubFolderName.ToLower())
                        {
                            objContainerFolder = subFolder;
                            objSubFolder = objContainerFolder;
                            break;
                        }
                    }
                }

                if (null == unescSubFolderName)
                    objContainerFolder = objSubFolder;
            }
            return (objSubFolder);
        }

        /// <summary>
        /// Method to generate EML path before importing into destination PST
        /// </summary>
        /// <returns>Path of successfully generated path of EML path</returns>
        internal string generateTempEMLPath(Chilkat.Email email, string Path)
        {
            // Writes the MIME text to a GUID-named file under Path and returns its full path. On
            // failure the exception is logged and the path computed so far, possibly null, is
            // still returned.
            string tmpPath = null;
            bool flag = false;

            try
            {
                //Using random guid with .eml extentions in order to handle special characters in subject
                newFileName = Guid.NewGuid().ToString() + ".eml";

                // generateFilePath adds a suffix only if a file with the GUID name already exists.
                tmpPath = generateFilePath(Path, newFileName);

                StreamWriter writer = new StreamWriter(tmpPath, true);

                writer.WriteLine(email.GetMime());
                writer.Close();

                flag = true;
            }
            catch (Exception ex)
            {
                logException("generateTempEMLPath", ex);
            }

            return tmpPath;
        }

        /// <summary>
        /// Method used for logging error
        /// </summary>
        /// <param name="methodName">methodname where exception occurs</param>
        /// <param name="ex">exception object</param>
        public void logException(string methodName, Exception ex)
        {
            // Writes three separate error entries: the method name, the message and the stack
            // trace.
            m_log.Error("Method Name:" + methodName + Environment.NewLine);
            m_log.Error("Message:" + ex.Message + Environment.NewLine);
            m_log.Error("Stack Trace:" + ex.StackTrace);
        }
    }
}

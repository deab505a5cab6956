using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using GMailBackup.Common;

namespace GMailBackup
{
    /// <summary>
    /// The older single-account engine's store (BusinessAccessLayer, ExportManager): its profiles, the history of its backup
    /// runs, the folders and mails each run logged and the errors. The first program kept them in a SQL CE database
    /// (Database.sdf beside the exe); here they are the tables of one DataSet, kept as the XML file Database.xml beside the exe
    /// and written after each change. Ids are numbered like the database's identity columns (the highest one plus one).
    /// Column names may come in SQL's brackets ("[STATUS]"); values are kept as the callers give them, as text.
    /// Every instance works on the same tables.
    /// </summary>
    public class DataAccessManager
    {
        /// <summary>
        /// These names are also the element names in Database.xml.
        /// </summary>
        private const string PROFILE = "PROFILE";
        private const string BACKUPHISTORY = "BACKUPHISTORY";
        private const string FOLDERLOG = "FOLDERLOG";
        private const string LOG = "LOG";
        private const string ERRORLOG = "ERRORLOG";

        private static readonly string m_strFilePath = Path.Combine(System.Windows.Forms.Application.StartupPath, "Database.xml");
        private static readonly object m_objLock = new object();
        /// <summary>
        /// Built once, on the first use of Tables. It is only read or changed inside m_objLock,
        /// because the lazy load in Tables takes no lock of its own.
        /// </summary>
        private static DataSet m_objDataSet;
        private static readonly Logger.ExceptionLogger m_objExceptionLogger = new Logger.ExceptionLogger("DataAccessManager");

        #region Profiles

        /// <summary>
        /// Adds a profile and returns its PROFILEID. p_bIsEncryptionEnabled told the first program to open the encrypted
        /// database (the full version); the XML file is not encrypted, so it changes nothing here.
        /// </summary>
        public int InsertProfileDetail(string[] p_arrColumnName, string[] p_arrColumnValue, bool p_bIsEncryptionEnabled)
        {
            return Insert(PROFILE, "PROFILEID", p_arrColumnName, p_arrColumnValue);
        }

        /// <summary>Updates the profile named by the PROFILENAME value and returns its PROFILEID (0 when there is none).</summary>
        public int updateProfileDetail(string[] p_arrColumnName, string[] p_arrColumnValue)
        {
            string l_strProfileName = null;
            for (int i = 0; i < p_arrColumnName.Length; i++)
            {
                if (ColumnName(p_arrColumnName[i]) == "PROFILENAME")
                    l_strProfileName = p_arrColumnValue[i];
            }
            // Without a PROFILENAME among the columns the name is null. Convert.ToString of a
            // stored DBNull gives an empty string, so no row matches and 0 is returned.
            Predicate<DataRow> l_objMatch = l_objRow => Convert.ToString(l_objRow["PROFILENAME"]) == l_strProfileName;
            Update(PROFILE, p_arrColumnName, p_arrColumnValue, l_objMatch);
            DataTable l_objProfiles = Select(PROFILE, l_objMatch);
            // Every profile with that name was updated; this returns the id of the last one in the
            // table.
            return l_objProfiles.Rows.Count > 0 ? Convert.ToInt32(l_objProfiles.Rows[l_objProfiles.Rows.Count - 1]["PROFILEID"]) : 0;
        }

        public bool deleteProfile(int p_iProfileID)
        {
            return Delete(PROFILE, l_objRow => Convert.ToInt32(l_objRow["PROFILEID"]) == p_iProfileID) > 0;
        }

        /// <summary>The profiles with that name; p_strCallerFunct names the caller in the log.</summary>
        public DataTable getProfileDetailByName(string p_strProfileName, string p_strCallerFunct)
        {
            try
            {
                return Select(PROFILE, l_objRow => Convert.ToString(l_objRow["PROFILENAME"]) == p_strProfileName);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("DataAccessManager", "getProfileDetailByName (" + p_strCallerFunct + ")", ex);
                // Logged with the caller's name, then rethrown with its stack kept.
                throw;
            }
        }

        /// <summary>All profiles. p_bIsEncryptionEnabled: see InsertProfileDetail.</summary>
        public DataSet getAllProfilesDetail(bool p_bIsEncryptionEnabled)
        {
            return InDataSet(Select(PROFILE, l_objRow => true));
        }

        #endregion

        #region Backup history

        /// <summary>Adds a backup run to the history and returns its BACKUPID.</summary>
        public int InsertBackupHistoryDetails(string[] p_arrColumnName, string[] p_arrColumnValue, bool p_bIsEncryptionEnabled)
        {
            return Insert(BACKUPHISTORY, "BACKUPID", p_arrColumnName, p_arrColumnValue);
        }

        /// <summary>Updates the history of the running backup (ObjectHolder.BACKUPID); returns the number of rows updated.</summary>
        public int updateLogHistory(string[] p_arrColumnName, string[] p_arrColumnValue)
        {
            string l_strBackupID = ObjectHolder.BACKUPID.ToString();
            // The running backup's id is compared as text, so ObjectHolder.BACKUPID must be set
            // before the call.
            return Update(BACKUPHISTORY, p_arrColumnName, p_arrColumnValue, l_objRow => Convert.ToString(l_objRow["BACKUPID"]) == l_strBackupID);
        }

        public DataSet getHistoryLogForProfile(string p_strProfileID)
        {
            return InDataSet(Select(BACKUPHISTORY, l_objRow => Convert.ToString(l_objRow["PROFILEID"]) == p_strProfileID));
        }

        /// <summary>The profile's latest backup run (the highest BACKUPID), or no row.</summary>
        public DataSet getlastlogDetailByProfileID(int p_iProfileID)
        {
            string l_strProfileID = p_iProfileID.ToString();
            DataTable l_objTable = Select(BACKUPHISTORY, l_objRow => Convert.ToString(l_objRow["PROFILEID"]) == l_strProfileID);
            // Keeps only the last row. Rows come in the order added, and each insert takes the
            // highest id plus one, so they rise by BACKUPID. Of 3, 7, 9 only 9 remains, and no
            // rows leaves an empty table.
            for (int i = l_objTable.Rows.Count - 2; i >= 0; i--)
                l_objTable.Rows.RemoveAt(i);
            return InDataSet(l_objTable);
        }

        public DataSet getCurrntBackupLog(string p_strBackupID)
        {
            return InDataSet(Select(BACKUPHISTORY, l_objRow => Convert.ToString(l_objRow["BACKUPID"]) == p_strBackupID));
        }

        public DataSet getHistoryLogForResume(string p_strBackupID)
        {
            return getCurrntBackupLog(p_strBackupID);
        }

        /// <summary>Deletes the mails logged by these backups (p_strBackupIDs: "1,2,"), their errors and the backups' history.</summary>
        public bool deleteLog(int p_iProfileID, string p_strBackupIDs)
        {
            List<string> l_lstBackupID = IDs(p_strBackupIDs);
            // The LOGIDs are gathered before LOG is cleared, because errors point at a LOGID and
            // not at a backup.
            List<string> l_lstLogID = new List<string>();
            foreach (DataRow l_objLogRow in Select(LOG, l_objRow => l_lstBackupID.Contains(Convert.ToString(l_objRow["BACKUPID"]))).Rows)
                l_lstLogID.Add(Convert.ToString(l_objLogRow["LOGID"]));

            // Each Delete saves on its own. A failure part way leaves the tables cleared before it
            // already cleared in the file.
            Delete(ERRORLOG, l_objRow => l_lstLogID.Contains(Convert.ToString(l_objRow["LOGID"])));
            Delete(LOG, l_objRow => l_lstBackupID.Contains(Convert.ToString(l_objRow["BACKUPID"])));
            Delete(BACKUPHISTORY, l_objRow => l_lstBackupID.Contains(Convert.ToString(l_objRow["BACKUPID"])));
            return true;
        }

        #endregion

        #region Folders

        /// <summary>Adds a folder of a backup run and returns its FOLDERID.</summary>
        public int InsertFolderDetails(string[] p_arrColumnName, string[] p_arrColumnValue, bool p_bIsEncryptionEnabled)
        {
            return Insert(FOLDERLOG, "FOLDERID", p_arrColumnName, p_arrColumnValue);
        }

        /// <summary>Updates that folder of the running backup (ObjectHolder.BACKUPID); returns the number of rows updated.</summary>
        public int updateFolderStatus(string[] p_arrColumnName, string[] p_arrColumnValue, string p_strFolderName)
        {
            string l_strBackupID = ObjectHolder.BACKUPID.ToString();
            return Update(FOLDERLOG, p_arrColumnName, p_arrColumnValue,
                          l_objRow => Convert.ToString(l_objRow["BACKUPID"]) == l_strBackupID && Convert.ToString(l_objRow["FOLDERNAME"]) == p_strFolderName);
        }

        public DataTable getFolderDetailByProfileID(string p_strProfileID, string p_strBackupID, string p_strFolderName)
        {
            return Select(FOLDERLOG, l_objRow => Convert.ToString(l_objRow["PROFILEID"]) == p_strProfileID
                                                 && Convert.ToString(l_objRow["BACKUPID"]) == p_strBackupID
                                                 && Convert.ToString(l_objRow["FOLDERNAME"]) == p_strFolderName);
        }

        /// <summary>The folders of the backup in the order they were logged; the first one lies in the run's own folder.</summary>
        public DataSet getRootFolder(string p_strBackupID)
        {
            return InDataSet(Select(FOLDERLOG, l_objRow => Convert.ToString(l_objRow["BACKUPID"]) == p_strBackupID));
        }

        public DataSet getProgressFolderHistoryLog(string p_strBackupID)
        {
            // The status must match exactly, case included; "inprogress" matches nothing.
            return InDataSet(Select(FOLDERLOG, l_objRow => Convert.ToString(l_objRow["BACKUPID"]) == p_strBackupID && Convert.ToString(l_objRow["STATUS"]) == "InProgress"));
        }

        public DataSet getCompletedFolderHistoryLog(string p_strBackupID)
        {
            return InDataSet(Select(FOLDERLOG, l_objRow => Convert.ToString(l_objRow["BACKUPID"]) == p_strBackupID && Convert.ToString(l_objRow["STATUS"]) == "Completed"));
        }

        /// <summary>Deletes the folders logged by these backups (p_strBackupIDs: "1,2,").</summary>
        public bool deleteFolderLog(int p_iProfileID, string p_strBackupIDs)
        {
            List<string> l_lstBackupID = IDs(p_strBackupIDs);
            Delete(FOLDERLOG, l_objRow => l_lstBackupID.Contains(Convert.ToString(l_objRow["BACKUPID"])));
            return true;
        }

        #endregion

        #region Mails and errors

        /// <summary>Logs a mail of a backup run and returns its LOGID.</summary>
        public int InsertLogDetail(string[] p_arrColumnName, string[] p_arrColumnValue, bool p_bIsEncryptionEnabled)
        {
            return Insert(LOG, "LOGID", p_arrColumnName, p_arrColumnValue);
        }

        /// <summary>Updates the mail's log; returns the number of rows updated.</summary>
        public int updateLogDetail(string[] p_arrColumnName, string[] p_arrColumnValue, int p_iLogID)
        {
            return Update(LOG, p_arrColumnName, p_arrColumnValue, l_objRow => Convert.ToInt32(l_objRow["LOGID"]) == p_iLogID);
        }

        /// <summary>Logs an error of a mail (LOGID) and returns its ERRORID.</summary>
        public int InsertErrorDetail(string[] p_arrColumnName, string[] p_arrColumnValue, bool p_bIsEncryptionEnabled)
        {
            return Insert(ERRORLOG, "ERRORID", p_arrColumnName, p_arrColumnValue);
        }

        /// <summary>One row, column MAILCOUNT: the mails of the backup saved so far.</summary>
        public DataSet getAlreadyDownloadMailCount(string p_strBackupID)
        {
            // Only rows whose STATUS is exactly "SavedSuccessfully" are counted.
            int l_iCount = Select(LOG, l_objRow => Convert.ToString(l_objRow["BACKUPID"]) == p_strBackupID && Convert.ToString(l_objRow["STATUS"]) == "SavedSuccessfully").Rows.Count;
            return InDataSet(Count("MAILCOUNT", l_iCount));
        }

        /// <summary>The errors of the backup's mails.</summary>
        public DataTable getErrorDetail(string p_strBackupID)
        {
            List<string> l_lstLogID = new List<string>();
            foreach (DataRow l_objLogRow in Select(LOG, l_objRow => Convert.ToString(l_objRow["BACKUPID"]) == p_strBackupID).Rows)
                l_lstLogID.Add(Convert.ToString(l_objLogRow["LOGID"]));
            return Select(ERRORLOG, l_objRow => l_lstLogID.Contains(Convert.ToString(l_objRow["LOGID"])));
        }

        /// <summary>One row, column ERRORCOUNT: the number of errors of the backup's mails.</summary>
        public DataTable getErrorCount(string p_strBackupID)
        {
            return Count("ERRORCOUNT", getErrorDetail(p_strBackupID).Rows.Count);
        }

        #endregion

        #region Store

        /// <summary>The tables, read from the file the first time.</summary>
        private static DataTableCollection Tables
        {
            get
            {
                if (m_objDataSet == null)
                {
                    DataSet l_objDataSet = new DataSet("GMailBackup");
                    AddTable(l_objDataSet, PROFILE, "PROFILEID", "PROFILENAME", "SERVERTYPE", "PORT", "USERNAME", "PASSWORD", "ENABLESSL", "DESTINATIONFOLDER", "CREATIONDATETIME");
                    AddTable(l_objDataSet, BACKUPHISTORY, "BACKUPID", "PROFILEID", "ACTIVEDIR", "STATUS", "MAILCOUNT", "STARTDATETIME", "ENDDATETIME", "BACKUPTYPE", "FROMDATE", "TODATE", "OUTPUTFORMAT");
                    AddTable(l_objDataSet, FOLDERLOG, "FOLDERID", "PROFILEID", "BACKUPID", "FOLDERNAME", "FOLDERPATH", "FOLDERTYPE", "STATUS");
                    AddTable(l_objDataSet, LOG, "LOGID", "PROFILEID", "BACKUPID", "FOLDERID", "STATUS", "SUBJECT", "ATTACHMENTCOUNT", "FROM", "TO", "CC", "BCC", "FOLDERPATH", "CREATIONDATETIME", "DOWNLOADTIME", "SIZE");
                    AddTable(l_objDataSet, ERRORLOG, "ERRORID", "LOGID", "ERRORTYPE", "ERRORTEXT", "STACKTRACE");
                    // IgnoreSchema reads into the tables built above and drops any table or column
                    // in the file that they lack. Renaming a table or column here therefore leaves
                    // its stored rows unread.
                    if (File.Exists(m_strFilePath))
                        l_objDataSet.ReadXml(m_strFilePath, XmlReadMode.IgnoreSchema);
                    // Set only after the read succeeds. If ReadXml throws, the next call builds
                    // the tables and reads the file again.
                    m_objDataSet = l_objDataSet;
                }
                return m_objDataSet.Tables;
            }
        }

        /// <summary>A table whose first column is its id (a number), the others text.</summary>
        private static void AddTable(DataSet p_objDataSet, string p_strName, string p_strIDColumn, params string[] p_arrColumns)
        {
            DataTable l_objTable = p_objDataSet.Tables.Add(p_strName);
            // Only the id is an int. Counts, dates and flags are stored as text, so the lookups
            // compare them with Convert.ToString, e.g. BACKUPID 12 against "12".
            l_objTable.Columns.Add(p_strIDColumn, typeof(int));
            foreach (string l_strColumn in p_arrColumns)
                l_objTable.Columns.Add(l_strColumn, typeof(string));
        }

        private static void Save()
        {
            // Writes the data without a schema. The column types come back from AddTable when the
            // file is read, which is why the id columns compare as numbers.
            m_objDataSet.WriteXml(m_strFilePath);
        }

        private static string ColumnName(string p_strColumn)
        {
            // "[STATUS]" and " STATUS " both give "STATUS". The brackets let callers quote names
            // such as FROM and TO.
            return p_strColumn.Trim().TrimStart('[').TrimEnd(']');
        }

        private static void SetValues(DataRow p_objRow, string[] p_arrColumnName, string[] p_arrColumnValue)
        {
            for (int i = 0; i < p_arrColumnName.Length; i++)
                p_objRow[ColumnName(p_arrColumnName[i])] = (object)p_arrColumnValue[i] ?? DBNull.Value;
        }

        private static int Insert(string p_strTable, string p_strIDColumn, string[] p_arrColumnName, string[] p_arrColumnValue)
        {
            lock (m_objLock)
            {
                DataTable l_objTable = Tables[p_strTable];
                // The next id is the highest present plus one, or 1 on an empty table. With ids 1,
                // 2, 5 it is 6. Once row 5 is deleted it is 3, so a deleted id can be handed out
                // again.
                int l_iID = 1;
                foreach (DataRow l_objRow in l_objTable.Rows)
                    l_iID = Math.Max(l_iID, Convert.ToInt32(l_objRow[p_strIDColumn]) + 1);

                DataRow l_objNewRow = l_objTable.NewRow();
                l_objNewRow[p_strIDColumn] = l_iID;
                // Runs after the id is set, so an id column named in the arrays takes that place
                // in the row. The caller still gets l_iID back.
                SetValues(l_objNewRow, p_arrColumnName, p_arrColumnValue);
                l_objTable.Rows.Add(l_objNewRow);
                // If writing fails, the new row stays in memory and the exception reaches the
                // caller. The next successful save writes it too.
                Save();
                return l_iID;
            }
        }

        private static int Update(string p_strTable, string[] p_arrColumnName, string[] p_arrColumnValue, Predicate<DataRow> p_objMatch)
        {
            lock (m_objLock)
            {
                int l_iCount = 0;
                foreach (DataRow l_objRow in Tables[p_strTable].Rows)
                {
                    if (p_objMatch(l_objRow))
                    {
                        SetValues(l_objRow, p_arrColumnName, p_arrColumnValue);
                        l_iCount++;
                    }
                }
                // Saves even when no row matched.
                Save();
                return l_iCount;
            }
        }

        private static int Delete(string p_strTable, Predicate<DataRow> p_objMatch)
        {
            lock (m_objLock)
            {
                DataTable l_objTable = Tables[p_strTable];
                int l_iCount = 0;
                // Goes backwards so RemoveAt does not shift an unchecked row into the slot just
                // checked. RemoveAt drops the row outright rather than marking it deleted, so
                // WriteXml never sees it.
                for (int i = l_objTable.Rows.Count - 1; i >= 0; i--)
                {
                    if (p_objMatch(l_objTable.Rows[i]))
                    {
                        l_objTable.Rows.RemoveAt(i);
                        l_iCount++;
                    }
                }
                Save();
                return l_iCount;
            }
        }

        /// <summary>A copy of the matching rows (in id order, the order they were added), which the caller may change.</summary>
        private static DataTable Select(string p_strTable, Predicate<DataRow> p_objMatch)
        {
            lock (m_objLock)
            {
                DataTable l_objTable = Tables[p_strTable];
                // Clone copies only the columns and ImportRow copies the values, so changes to the
                // result never reach the store. The copy belongs to no DataSet, which InDataSet
                // needs.
                DataTable l_objResult = l_objTable.Clone();
                foreach (DataRow l_objRow in l_objTable.Rows)
                {
                    if (p_objMatch(l_objRow))
                        l_objResult.ImportRow(l_objRow);
                }
                return l_objResult;
            }
        }

        private static DataTable Count(string p_strColumn, int p_iCount)
        {
            DataTable l_objTable = new DataTable();
            l_objTable.Columns.Add(p_strColumn, typeof(int));
            l_objTable.Rows.Add(p_iCount);
            return l_objTable;
        }

        private static DataSet InDataSet(DataTable p_objTable)
        {
            DataSet l_objDataSet = new DataSet();
            // A table can sit in only one DataSet, so this takes tables that are in none, such as
            // those from Select and Count.
            l_objDataSet.Tables.Add(p_objTable);
            return l_objDataSet;
        }

        private static List<string> IDs(string p_strIDs)
        {
            // "1,2," gives "1" and "2", while null or empty gives no ids, so nothing is deleted.
            // Spaces are kept: "1, 2" yields " 2", which matches no row.
            return new List<string>((p_strIDs ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        #endregion
    }
}

namespace GMailBackup.DataSource
{
    // The namespace ExportManager.cs imports for the store; the store's class, DataAccessManager, stands in
    // GMailBackup, where BusinessAccessLayer.cs finds it too.
}

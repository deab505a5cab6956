/*
 * Prepares a "Documents" subfolder under a download destination, logs per-document failures to a
 * CSV file, and picks a free file name for a download. Both constructors store the account details
 * and the revision flag, derive the download folder and create it if needed. Exceptions in the
 * constructors and helpers are caught and written to MessageClass logs rather than thrown, so a
 * caller never sees them and an object can exist with only some fields set. writeToFile and
 * GetFilePath use no instance state, and GetFilePath only probes the file system, so their results
 * depend on files that already exist.
 */
using System;
using System.IO;
namespace GoogleMailDownloaderDataSource.Classes
{
    class Documents
    {
        private const String CLASS_NAME = "Documents";
        String m_strUsername = null;
        String m_strPassword = null;
        String m_strDomain = null;
        /// <summary>
        /// Set in both constructors from Path.GetInvalidFileNameChars, the characters the platform
        /// rejects in file names.
        /// </summary>
        char[] m_objInvalidCharArray = null;
        System.Collections.ArrayList m_objParentFolders = null;
        string m_strDownloadFolder = null;
        private bool m_bMaintainRevisions = false;
        private int m_objiDocCount = 0;

        public delegate void OnDocEventCreated(int iCount, double rate);
        public event OnDocEventCreated OnDocEvent;

        /// <summary>
        /// The folder is first stored as given and then replaced by its combination with
        /// CLASS_NAME, so "D:\Backup" becomes "D:\Backup\Documents". If a step throws, the fields
        /// after it keep their defaults.
        /// </summary>
        internal Documents(string strUsername, string strPassword, string strDomain, String sDownloadFolder, bool bMaintainRevisions)
        {
            try
            {
                m_strUsername = strUsername;
                m_strPassword = strPassword;
                m_strDomain = strDomain;
                m_objInvalidCharArray = System.IO.Path.GetInvalidFileNameChars();
                m_strDownloadFolder = sDownloadFolder;
                m_bMaintainRevisions = bMaintainRevisions;
                m_strDownloadFolder = System.IO.Path.Combine(sDownloadFolder, CLASS_NAME);

                // CreateDirectory also creates any missing parent folders, so a destination path
                // that does not yet exist is built in full.
                if (!System.IO.Directory.Exists(m_strDownloadFolder))
                    System.IO.Directory.CreateDirectory(m_strDownloadFolder);
            }
            catch (System.Exception ex)
            {
                MessageClass.m_objLogFile.Error("Documents Class -> FindParentFolders() :: " + ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Takes the user name, password and destination from the credentials object. The domain is
        /// set to an empty string because the credentials supply none.
        /// </summary>
        internal Documents(DataSourceCommon.ClsSourceCredentials p_objSourceCredentials, bool p_flagRivisionMaintain)
        {
            try
            {
                m_strUsername = p_objSourceCredentials.STR_USER_NAME;
                m_strPassword = p_objSourceCredentials.STR_USER_PASSWORD;
                m_strDomain = "";
                m_objInvalidCharArray = System.IO.Path.GetInvalidFileNameChars();
                m_strDownloadFolder = p_objSourceCredentials.STR_DESTPATH;
                m_bMaintainRevisions = p_flagRivisionMaintain;
                m_strDownloadFolder = System.IO.Path.Combine(m_strDownloadFolder, CLASS_NAME);

                if (!System.IO.Directory.Exists(m_strDownloadFolder))
                    System.IO.Directory.CreateDirectory(m_strDownloadFolder);
            }
            catch (System.Exception ex)
            {
                MessageClass.m_objLogFile.Error("Documents Class -> FindParentFolders() :: " + ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        internal void FindParentFolders()
        {
        }

        /// <summary>
        /// Appends one row to DocumentsError.csv under MessageClass.sDestination. The header row is
        /// written only when the file does not exist yet, so the first call writes header and row
        /// and later calls only append.
        /// </summary>
        internal void writeToFile(string UserName,string DocumentName, string reason)
        {
            try
            {
                System.IO.TextWriter tw = null;
                String a_path = null;
                a_path= MessageClass.sDestination;
                // The separator is part of the literal, so sDestination is expected without a
                // trailing backslash, e.g. "C:\Out" gives "C:\Out\DocumentsError.csv".
                a_path += @"\DocumentsError.csv";
                if(!System.IO.File.Exists(a_path ))
                {
                    tw = new System.IO.StreamWriter(a_path);
                    tw.WriteLine("UserName,Document Name,Reason");
                }
                else
                    tw = new System.IO.StreamWriter(a_path, true);
                tw.WriteLine(UserName + "," + DocumentName + "," + reason);
                // Flushing and closing on every call releases the file, so the next call can open
                // it again for appending.
                tw.Flush();
                tw.Close();
            }
            catch (System.Exception ex)
            {
                MessageClass.m_objLogFile.Error("Function:Documents class -> writeToFile");
                MessageClass.m_objLogFile.Error("Message : " + ex.Message);
                MessageClass.m_objLogFile.Error("StackTrace : " + ex.StackTrace);
            }
        }

        internal void DownloadDocs()
        {
        }

        public void ProcessTheFeedForFindingDocuments()
        {
        }

        /// <summary>
        /// This method is used for get the file path of Documents
        /// </summary>
        private String GetFilePath(String sDownloadFilePath, String strExt)
        {
            MessageClass.m_objAppLogFile.Error("DocumentLog:-  Documents-->GetFilePath  Method started.");
            String sDownloadPath = Convert.ToString(sDownloadFilePath);
            for (int i = 1; i < 1000; i++)
            {
                try
                {
                    if (System.IO.File.Exists(sDownloadPath))
                    {
                        // Seperating Path and filename and appending "(#)" before file extension.
                        sDownloadPath = sDownloadFilePath.Substring(0, sDownloadFilePath.LastIndexOf('.')) + "(" + i + ")." + strExt; ;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception in one attempt is logged, and the loop goes on with the next
                    // counter value.
                    MessageClass.m_objLogFile.Error("Documents Class -> DownloadDocs() Error while cheching file exist or not Due to:-  " + ex.Message);
                    MessageClass.m_objLogFile.Error(Environment.NewLine + "Stack Strace :: " + ex.StackTrace);
                }
            }
            MessageClass.m_objAppLogFile.Error("DocumentLog:-  Documents-->GetFilePath  Sucessfullu Out.");
            return sDownloadPath;


        }
    }
}

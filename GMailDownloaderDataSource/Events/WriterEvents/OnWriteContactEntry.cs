/*
 * Holds the inputs for writing one set of contact rows: a file name, a destination path, a
 * DataTable of contact data and an IsPSt flag. The constructor copies all four arguments into
 * fields. Each value can be read and replaced later through its property. Nothing is checked, so
 * null arguments are stored as they are.
 */
using System;
using System.Data;

namespace GoogleMailDownloaderDataSource.Events.WriterEvents
{
    public class OnWriteContactEntry
    {
        private String m_strFileName;
        private String m_strDestinationPath;
        private DataTable m_objAContactDataTable;
        private bool m_isPSt;

        public String FILE_NAME
        {
            get { return m_strFileName; }
            set { m_strFileName = value; }
        }

        public bool IsPSt
        {
            get { return m_isPSt; }
            set { m_isPSt = value; }
        }

        public String DESTINATION_PATH
        {
            get { return m_strDestinationPath; }
            set { m_strDestinationPath = value; }
        }

        /// <summary>
        /// Returns the same DataTable instance that was passed in, so changes made through either
        /// reference show up in both.
        /// </summary>
        public DataTable CONTACT_ENTRY_DATA
        {
            get { return m_objAContactDataTable; }
            set { m_objAContactDataTable = value; }
        }
        public OnWriteContactEntry(String p_strFileName, String p_strDestinationPath, DataTable p_objContactDataTable,bool p_isPSt)
        {
            // These defaults are overwritten at once by the arguments below, so a null argument
            // leaves its field null rather than empty.
            m_strFileName = string.Empty;
            m_strDestinationPath = string.Empty;
            m_objAContactDataTable = null;
            m_isPSt = false;

            m_strFileName = p_strFileName;
            m_strDestinationPath = p_strDestinationPath;
            m_objAContactDataTable = p_objContactDataTable;
            m_isPSt = p_isPSt;
        }        
    }
}

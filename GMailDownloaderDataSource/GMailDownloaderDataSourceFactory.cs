/*
 * Creates GMail downloader data sources for the data source framework and defines a small holder
 * for calendar entries that are waiting to be written. CreateInstance picks one of two
 * constructors: a key-based setup using the factory's public fields when m_p12Key is set, and
 * otherwise a setup from the source credentials alone. Those fields therefore have to be filled in
 * before CreateInstance is called.
 */
using System;
using System.Data.OleDb;
using System.IO.Compression;
using System.Net.Mail;
using ChilkatObj = Chilkat;
using DataSource;
using DataSourceCommon;
using DDay.iCal;
using DDay.iCal.Components;
using DDay.iCal.Serialization.iCalendar;
using TORTEZA.Writer;
using TORTEZA.MailExaminerCommon;
using Microsoft.Win32.SafeHandles;
using TORTEZA.Reader;

using TORTEZA.ReaderManager;
using TORTEZA.Reader.Reader2;
using log4net.Core;

using TORTEZA.SysMessagingItems;

using TORTEZA.Writer.SysWriterCommon;

namespace GoogleMailDownloaderDataSource
{
    /// <summary>
    /// Carries one iCalendar entry together with the file name, destination path and PST flag that
    /// go with it.
    /// </summary>
    internal class WriteCalendarEntry
    { 
    internal string m_strFileName;
        internal string m_strDestinationPath;
        internal iCalendar m_objCalenderEntry;
        internal bool m_IsPst;
    internal WriteCalendarEntry(string p_strFileName, string p_strDestinationPath, iCalendar p_objcalenderEntry,
        bool p_IsPst)
    {
        // Each field is set to a default first and then overwritten by its parameter, so the final
        // values are exactly the arguments passed in, including nulls.
        m_strFileName = string.Empty;
        m_strDestinationPath = string.Empty;
        m_objCalenderEntry = null;
        m_IsPst = false;
        m_strFileName = p_strFileName;
            m_strDestinationPath = p_strDestinationPath;
            m_objCalenderEntry = p_objcalenderEntry;
            m_IsPst = p_IsPst;
        }
    }
   
    public class GMailDownloaderDataSourceFactory : IDataSourceFactory
    {
        private const string CLASS_NAME = "GMailDownloaderDataSource";
        private Logger.ExceptionLogger m_objExceptionLogger;
        /// <summary>
        /// These public fields are read on every CreateInstance call. They are passed unchanged to
        /// the data source only when m_p12Key is non-null and are ignored otherwise.
        /// </summary>
        public string m_projname;
        public string m_SerEmailID;
        public string m_p12Key;
        public string m_p12FileBytes;
        public string m_CSVfileapth;
        public string m_From;
        public string m_To;

        public override IDataSource CreateInstance(string p_strDestFolderPath,
                                                   ClsSourceCredentials p_objClsSourceCredentials)
        {
            string l_strMethodBase = "CreateInstance";
            // A fresh logger is created on each call, so one that already exists is replaced.
            m_objExceptionLogger = new Logger.ExceptionLogger(CLASS_NAME);
            IDataSource objDataSourceObj = null;

            try
            {
                // Only m_p12Key decides the path; the other key-based fields go through as they
                // are, even when they are null.
                if (m_p12Key != null)
                {
                    objDataSourceObj = new GMailDownloaderDataSource(p_objClsSourceCredentials, m_projname, m_SerEmailID, m_p12Key, m_p12FileBytes, m_CSVfileapth, m_From, m_To);
                }
                else
                    objDataSourceObj = new GMailDownloaderDataSource(p_objClsSourceCredentials);
            }
            catch (Exception e)
            {
                // A constructor failure is logged and swallowed, so the caller receives null
                // instead of an exception.
                m_objExceptionLogger.LogError(CLASS_NAME, l_strMethodBase, e);
            }

            return objDataSourceObj;
        }
    }
}

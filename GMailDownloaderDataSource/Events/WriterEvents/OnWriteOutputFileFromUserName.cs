/*
 * Carries a request to write one output file: its name, its destination folder and its output
 * store type, plus an optional date-range filter. The constructor sets only the first three. The
 * filter is set afterwards through IsFilter, FromDate and TODate.
 */
using DataSourceCommon;
using System;

namespace GoogleMailDownloaderDataSource.Events.WriterEvents
{
    public class OnWriteOutputFileFromUserName
    {
        private String m_strFileName = String.Empty;
        private String m_strDestinationPath = String.Empty;
        /// <summary>
        /// default gives the enum's zero value until the constructor replaces it.
        /// </summary>
        private OUTPUT_MAILSTORE_TYPE m_strOutPutFileType = default(OUTPUT_MAILSTORE_TYPE);
        /// <summary>
        /// Both dates, FromDate included, start at DateTime.MaxValue until a caller assigns them.
        /// </summary>
        private DateTime m_TODate = DateTime.MaxValue;
        private DateTime m_From = DateTime.MaxValue;
        /// <summary>
        /// False by default; it is a separate flag, so assigning the dates does not change it.
        /// </summary>
        private Boolean m_isFilter = false;

        public String FILE_NAME
        {
            get
            {
                return m_strFileName;
            }
            set
            {
                m_strFileName = value;
            }
        }

        public DateTime TODate
        {
            get
            {
                return m_TODate;
            }
            set
            {
                m_TODate = value;
            }
        }

        public DateTime FromDate
        {
            get
            {
                return m_From;
            }
            set
            {
                m_From = value;
            }
        }

        public Boolean IsFilter
        {
            get
            {
                return m_isFilter;
            }
            set
            {
                m_isFilter = value;
            }
        }

        public String DESTINATION_PATH
        {
            get
            {
                return m_strDestinationPath;
            }
            set
            {
                m_strDestinationPath = value;
            }
        }

        public OUTPUT_MAILSTORE_TYPE OUTPUT_FILE_TYPE
        {
            get
            {
                return m_strOutPutFileType;
            }
            set
            {
                m_strOutPutFileType = value;
            }
        }

        /// <summary>
        /// Leaves the date fields and IsFilter at their defaults, so a caller that wants a date
        /// filter must set those properties after construction.
        /// </summary>
        public OnWriteOutputFileFromUserName(String p_strFileName, String p_strDestinationPath, OUTPUT_MAILSTORE_TYPE p_strOutPutFileType)
        {
            m_strFileName = p_strFileName;
            m_strDestinationPath = p_strDestinationPath;
            m_strOutPutFileType = p_strOutPutFileType;
        }
    }
}

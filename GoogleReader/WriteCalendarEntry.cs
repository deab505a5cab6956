/*
 * Holds the file name, destination path, iCalendar object and PST flag for one calendar entry, all
 * set by the internal constructor.
 */
using System.Runtime.CompilerServices;
using DDay;
using DDay.iCal;
namespace PrinoVex.GoogleReader
{
    class WriteCalendarEntry
    {

        internal string m_strFileName;
        internal string m_strDestinationPath;
        internal iCalendar m_objCalenderEntry;
        internal bool m_IsPst;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal WriteCalendarEntry(string p_strFileName, string p_strDestinationPath, iCalendar p_objcalenderEntry, bool p_IsPst)
        {
            // The defaults are overwritten by the arguments just below, so a null argument leaves
            // its field null rather than empty.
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
}

using System;

namespace GoogleMailDownloaderDataSource.Events.WriterEvents
{
    /// <summary>A calendar to write as .ics.</summary>
    public class OnWriteCalenderEntry
    {
        public String FILE_NAME { get; set; }
        public String DESTINATION_PATH { get; set; }
        public DDay.iCal.iCalendar CAL_ENTRY_WRITE { get; set; }
        /// <summary>
        /// When true, WriteCalenderEntry also splits the .ics into one file per event and passes
        /// each to the PST writer.
        /// </summary>
        public bool IsPSt { get; set; }
    }
}

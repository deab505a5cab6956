/*
 * Prepares a per-user calendar folder under the destination path and offers helpers used while
 * writing calendar entries. The constructor reads the credentials, builds the folder as
 * destination, then user name, then Calendars, and creates it if it is missing. writeToFile
 * appends one failure row to a CSV file in MessageClass.sDestination. RemoveInvalidChar replaces
 * the characters Windows forbids in file names. Every message, progress included, goes to the
 * shared log4net logger named ErrorWarning, and each method logs exceptions instead of throwing
 * them.
 */
using DataSourceCommon;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using log4net;
using System;
using System.IO;
using System.Linq;
using TORTEZA.Reader;
using DDay.iCal;
using Logger;

namespace GoogleMailDownloaderDataSource.Classes
{
    public class Calendar
    {
        private const string CLASS_NAME = "Calendar";

        /// <summary>
        /// Static, so every Calendar instance shares this one logger.
        /// </summary>
        public static ILog m_objLogFile = log4net.LogManager.GetLogger("ErrorWarning");
        private String sUsername = String.Empty;
        private String sPassword = String.Empty;
        private String sDownloadFolder = String.Empty;
        /// <summary>
        /// Keeps the bare destination root, without the user and Calendars parts.
        /// </summary>
        private String sOldFolderPath = string.Empty;

        /// <summary>
        /// Handlers of OnCalEvent receive a count of calendar events.
        /// </summary>
        public delegate void OnCalEventCreated(int iCount);
        public event OnCalEventCreated OnCalEvent;

        #region Event Declaration and defination
        /// <summary>
        /// Handlers of OnCalEntryFoundForWrite receive an OnWriteCalenderEntry that describes an
        /// entry to be written.
        /// </summary>
        public delegate void OnCalEntryFoundEvent(OnWriteCalenderEntry p_objWriteCalenderEntry);
        public event OnCalEntryFoundEvent OnCalEntryFoundForWrite;
        #endregion

        /// <summary>
        /// This method is used to construct the object of calendar class
        /// </summary>
        /// <param name="p_objSourceCredentials"></param>
        public Calendar(ClsSourceCredentials p_objSourceCredentials)
        {
            try
            {
                // Loads the log4net settings from the application configuration, and does so again
                // on every construction.
                log4net.Config.XmlConfigurator.Configure();
                m_objLogFile.Error("CalenderLOg:- " + CLASS_NAME + " --> " + "Calendar(String strUsername, String strPassword, String strDomain, String sDownloadFolder)  Method started.");

                sUsername = p_objSourceCredentials.STR_USER_NAME;
                sPassword = p_objSourceCredentials.STR_USER_PASSWORD;
                sDownloadFolder = p_objSourceCredentials.STR_DESTPATH + "\\" + p_objSourceCredentials.STR_USER_NAME;
                sOldFolderPath = p_objSourceCredentials.STR_DESTPATH;

                sDownloadFolder = Path.Combine(sDownloadFolder, "Calendars");
                // Directory.CreateDirectory also creates any missing parent folders, so the user
                // folder is made here too.
                if (!Directory.Exists(sDownloadFolder)) Directory.CreateDirectory(sDownloadFolder);
                
                m_objLogFile.Error("CalenderLOg:- " + CLASS_NAME + " --> " + "Calendar(String strUsername, String strPassword, String strDomain, String sDownloadFolder)  Sucessfully out from method.");
            }

            catch (System.Exception sysEx)
            {
                // A failure here, such as a null credential object or a path that cannot be
                // created, is logged and not rethrown, so the object still exists with only the
                // fields set before the failure.
                m_objLogFile.Error(CLASS_NAME + "Calendar(String strUsername, String strPassword, String strDomain, String sDownloadFolder)  Error while writing the file due to :- " + sysEx.Message);
                m_objLogFile.Error("StackTrace : " + sysEx.StackTrace);
            }
        }


        /// <summary>
        /// Appends one row with the user, calendar, event subject and reason to CalendarsError.csv
        /// in MessageClass.sDestination; the header row is written only when the file does not
        /// exist yet.
        /// </summary>
        public void writeToFile(String UserName, String CalendarName, String Subject, String reason)
        {
            try
            {
                m_objLogFile.Error("CalenderLOg:- " + CLASS_NAME + " --> " + "writeToFile()  Method started.");
                TextWriter tw;
                String sErrorFile = null;
                sErrorFile = MessageClass.sDestination;
                sErrorFile += "\\CalendarsError.csv";
                if (!File.Exists(sErrorFile))
                {
                    tw = new StreamWriter(sErrorFile);
                    tw.WriteLine("UserName,Calendar Name,Subject of Event,Reason");
                }
                else
                {
                    // The true argument opens the file in append mode, so rows from earlier calls
                    // are kept.
                    tw = new StreamWriter(sErrorFile, true);
                }
                tw.WriteLine(UserName + "," + CalendarName + "," + Subject + "," + reason);
                tw.Flush();
                // Closing releases the file handle, so the next call can open the same file again.
                tw.Close();

                m_objLogFile.Error("CalenderLOg:- " + CLASS_NAME + " --> " + "writeToFile()  Sucessfully out from Method.");
            }
            catch (System.Exception sysEx)
            {
                m_objLogFile.Error("Function:Calendar class -> writeToFile");
                m_objLogFile.Error(CLASS_NAME + "writeToFile()  Error while writing the file due to :- " + sysEx.Message);
                m_objLogFile.Error("StackTrace : " + sysEx.StackTrace);
            }
        }

        public void CreateICSFile(bool p_IsPST)
        {
        }

        /// <summary>
        /// This method is used to remove the unneccesary char from the event name
        /// </summary>
        /// <param name="strString"></param>
        /// <returns></returns>
        public static string RemoveInvalidChar(string strString)
        {
            try
            {
                // Each of / \ : * ? " < > | becomes an underscore; for example, Team: A/B? becomes
                // Team_ A_B_.
                if (strString.Contains("/"))
                {
                    strString = strString.Replace("/", "_");
                }
                if (strString.Contains("\\"))
                {
                    strString = strString.Replace("\\", "_");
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
            catch (Exception)
            {
            }
            // Reached only after an exception has been caught, for example when strString is null
            // and Contains throws; the caller then gets null.
            return null;
        }     
    }
}

/*
 * Turns contact rows of a DataTable into vCard 2.1 text and writes each contact to its own .vcf
 * file inside a per-user Contacts folder. Either constructor builds that folder path and creates
 * it, and sets the invalid-file-name character list that both save methods depend on.
 * ExportDataTableToVCARD builds one card per row, raises OnContactEvent with a running count, and
 * hands the finished text to SaveSingleVCard, which cleans the file name and finds a free one.
 * Rows that fail, and files that cannot be written, are appended to a CSV error file through
 * writeToFile.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using System.IO;
using System.Runtime.CompilerServices;
using Google.Contacts;
using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;

namespace GoogleMailDownloaderDataSource.Classes
{
    /// <summary>
    /// Holds one account's user name, password and output folder; the save methods read f_invalid
    /// and sDownloadPath, which only the constructors assign.
    /// </summary>
    class Contacts
    {
        /// <summary>
        /// Last folder level under each user's folder, appended with Path.Combine in both
        /// constructors.
        /// </summary>
        private const string CLASS_NAME = "Contacts";
        private string sUsername;
        private string sPassword;
        private string sDomain;
        /// <summary>
        /// Characters that cannot appear in a file name; the save methods replace each of them with
        /// an underscore before building a .vcf path.
        /// </summary>
        private char[] f_invalid;
        private string sDownloadPath;

        /// <summary>
        /// Handlers receive the one-based number of rows whose card has been completed so far.
        /// </summary>
        public delegate void OnContactEventCreated(int iCount);

        /// <summary>
        /// Raised once per row after its card text is complete; a row whose card building throws
        /// does not raise it.
        /// </summary>
        public event OnContactEventCreated OnContactEvent;

        public delegate void OnContactEntryFoundEvent(GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteContactEntry p_objWriteCalenderEntry);

        public event OnContactEntryFoundEvent OnContactEntryFoundForWrite;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Contacts(String strUsername, String strPassword, String strDomain, String sDownloadFolder)
        {
            // Any failure here, such as a folder that cannot be created, is caught and logged, so
            // the object is still created with only the fields assigned before the failing step.
            try {
                MessageClass.m_objAppLogFile.Error("CalenderLOg:- Contacts --> Contacts() Method Started");
            sUsername = strUsername;
            sPassword = strPassword;
            sDomain = strDomain;
            f_invalid = Path.GetInvalidFileNameChars();

            // The user name is joined with a literal backslash, and the class folder name is then
            // added with Path.Combine.
            sDownloadPath = sDownloadFolder + "\\" + strUsername;
            sDownloadPath = Path.Combine(sDownloadPath, CLASS_NAME);

            // Directory.CreateDirectory also creates any missing parent folders, so the user
            // folder need not exist beforehand.
            if (!Directory.Exists(sDownloadPath))
                Directory.CreateDirectory(sDownloadPath);
            MessageClass.m_objAppLogFile.Error("CalenderLOg:- Contacts --> Contacts() out from method.");
        }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Contacts -->Contaxct() : "+ex.Message);
                    MessageClass.m_objLogFile.Error("Contacts : "+ex.StackTrace);
            }
            
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Contacts(DataSourceCommon.ClsSourceCredentials p_objClassSourceCredentials)
        {
            // Same folder layout and error handling as the other constructor, but the user name,
            // password and destination root come from the credentials object and sDomain is set to
            // the text "null".
            try {
            MessageClass.m_objAppLogFile.Error("CalenderLOg:- Contacts --> Contacts() Method Started");
            sUsername = p_objClassSourceCredentials.STR_USER_NAME;
            sPassword = p_objClassSourceCredentials.STR_USER_PASSWORD;
            sDomain = "null";

            f_invalid = Path.GetInvalidFileNameChars();
            sDownloadPath = p_objClassSourceCredentials.STR_DESTPATH + "\\" + sUsername;
            sDownloadPath = Path.Combine(sDownloadPath, CLASS_NAME);

            if (!Directory.Exists(sDownloadPath))
                Directory.CreateDirectory(sDownloadPath);
            MessageClass.m_objAppLogFile.Error("CalenderLOg:- Contacts --> Contacts() out from method.");
        }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Contacts -->Contaxct() : "+ex.Message);
                    MessageClass.m_objLogFile.Error("Contacts : "+ex.StackTrace);
            }
           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateVCard(bool p_isPST)
        {
        }

        /// <summary>
        /// Returns false only when the table is null or the path is an empty string; otherwise it
        /// returns true even if rows or the whole loop failed, since those errors are caught and
        /// logged. Each row yields one BEGIN:VCARD to END:VCARD block saved as its own file in
        /// p_strDestPath.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ExportDataTableToVCARD(DataTable p_dataTableObj, string p_strDestPath)
        {
            // A null path is not equal to String.Empty, so only an empty string is rejected here.
            if (p_dataTableObj == null || p_strDestPath == String.Empty)
                return false;

            String strvCard = "";
            String out1 = "";
            String strDisplayName = "";
            // Percentage of rows handled, recomputed per row with integer division.
            int iProgress = 0;
            int iCount = 0;
            try
            {
                // Rows are handled in table order, and strvCard is cleared after each save so
                // every file holds exactly one card.
                foreach (DataRow dr in p_dataTableObj.Rows)
                {
                    strDisplayName = "";
                    // Every column is read by name; if the table lacks one of these columns the
                    // indexer throws, and the catch below records the row in the error CSV.
                    try
                    {
                        strvCard += "BEGIN:VCARD";
                        strvCard += Environment.NewLine + "VERSION:2.1";
                        if (dr["Last Name"].ToString() != "" || dr["First Name"].ToString() != "" || dr["Middle Name"].ToString() != "")
                        {
                            // The N value is Last;First;Middle, with Title added as a fourth part
                            // only when present; for Smith, John, an empty middle name and no
                            // title it becomes Smith;John; with a trailing semicolon.
                            out1 = dr["Last Name"].ToString().TrimEnd('\0') + ';' + dr["First Name"].ToString().TrimEnd('\0') + ';' + dr["Middle Name"].ToString().TrimEnd('\0');

                            if (dr["Title"].ToString() != "")
                                out1 = out1 + ';' + dr["Title"].ToString().TrimEnd('\0');

                            strvCard += Environment.NewLine + "N;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        // Name becomes the file name for this card unless a non-empty E-mail
                        // Address later replaces it.
                        if (dr["Name"].ToString() != "")
                        {
                            System.Text.UnicodeEncoding encoding = new System.Text.UnicodeEncoding();
                            out1 = dr["Name"].ToString().TrimEnd('\0');
                            strDisplayName = out1;
                            // The name is round-tripped through UTF-16 bytes before being appended
                            // to the FN line.
                            strvCard += Environment.NewLine + "FN;ENCODING=QUOTED-PRINTABLE:" + encoding.GetString(encoding.GetBytes(out1));
                        }
                        if (dr["Gender"].ToString() != "")
                        {
                            out1 = dr["Gender"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "X-WAB-GENDER:" + out1;
                        }
                        if (dr["Company"].ToString() != "")
                        {
                            out1 = dr["Company"].ToString().TrimEnd('\0');
                            // ORG holds Company, with Department added after a semicolon only when
                            // Company is also present.
                            if (dr["Department"].ToString()!= "")
                            out1 = out1 + ';' + dr["Department"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "ORG;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Job Title"].ToString() != "")
                        {
                            out1 = dr["Job Title"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TITLE;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        // Each phone and fax column maps to one TEL or X-MS-TEL line whose type
                        // parameters name the kind of number; empty columns add nothing.
                        if (dr["Business Phone"].ToString() != "")
                        {
                            out1 = dr["Business Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;WORK;VOICE;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Home Phone"].ToString() != "")
                        {
                            out1 = dr["Home Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;HOME;VOICE;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Home Fax"].ToString() != "")
                        {
                            out1 = dr["Home Fax"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;HOME;FAX;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Mobile Phone"].ToString() != "")
                        {
                            out1 = dr["Mobile Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;CELL;VOICE;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Business Fax"].ToString() != "")
                        {
                            out1 = dr["Business Fax"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;WORK;FAX;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Pager"].ToString() != "")
                        {
                            out1 = dr["Pager"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;PAGER;VOICE;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Other Phone"].ToString() != "")
                        {
                            out1 = dr["Other Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;VOICE;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Other Fax"].ToString() != "")
                        {
                            out1 = dr["Other Fax"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;FAX;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Assistant Phone"].ToString() != "")
                        {
                            out1 = dr["Assistant Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "X-MS-TEL;VOICE;ASSISTANT;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Callback Phone"].ToString() != "")
                        {
                            out1 = dr["Callback Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "X-MS-TEL;VOICE;CALLBACK;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Car Phone"].ToString() != "")
                        {
                            out1 = dr["Car Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;CAR;VOICE;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["ISDN Phone"].ToString() != "")
                        {
                            out1 = dr["ISDN Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;ISDN;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Primary Phone"].ToString() != "")
                        {
                            out1 = dr["Primary Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "TEL;PREF;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Radio Phone"].ToString() != "")
                        {
                            out1 = dr["Radio Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "X-MS-TEL;VOICE;RADIO;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["TTY_TDD Phone"].ToString() != "")
                        {
                            out1 = dr["TTY_TDD Phone"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "X-MS-TEL;TTYTDD;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        // A home address line is written when any of POBox, Street, City,
                        // Country/Region or Postal Code is non-empty; State is part of the value
                        // but not of this test.
                        if (dr["Home POBox"].ToString() != "" || dr["Home Street"].ToString() != "" || dr["Home City"].ToString() != "" || dr["Home Country/Region"].ToString() != "" || dr["Home Postal Code"].ToString() != "")
                        {
                            // The value follows the ADR order POBox, extended address, street,
                            // city, region, postal code, country; the extended part is always left
                            // empty, hence the double semicolon.
                            out1 = dr["Home POBox"].ToString().TrimEnd('\0') + ";;" + dr["Home Street"].ToString().TrimEnd('\0') + ';' + dr["Home City"].ToString().TrimEnd('\0') + ';' + dr["Home State"].ToString().TrimEnd('\0') + ';' + dr["Home Postal Code"].ToString().TrimEnd('\0') + ';' + dr["Home Country/Region"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "ADR;HOME;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        // Unlike the home and other tests, this one checks State and not
                        // Country/Region.
                        if (dr["Business POBox"].ToString() != "" || dr["Business Street"].ToString() != "" || dr["Business City"].ToString() != "" || dr["Business State"].ToString() != "" || dr["Business Postal Code"].ToString() != "")
                        {
                            out1 = dr["Business POBox"].ToString().TrimEnd('\0') + ";;" + dr["Business Street"].ToString().TrimEnd('\0') + ';' + dr["Business City"].ToString().TrimEnd('\0') + ';' + dr["Business State"].ToString().TrimEnd('\0') + ';' + dr["Business Postal Code"].ToString().TrimEnd('\0') + ';' + dr["Business Country/Region"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "ADR;WORK;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Other POBox"].ToString() != "" || dr["Other Street"].ToString() != "" || dr["Other City"].ToString() != "" || dr["Other Country/Region"].ToString() != "" || dr["Other Postal Code"].ToString() != "")
                        {
                            out1 = dr["Other POBox"].ToString().TrimEnd('\0') + ";;" + dr["Other Street"].ToString().TrimEnd('\0') + ';' + dr["Other City"].ToString().TrimEnd('\0') + ';' + dr["Other State"].ToString().TrimEnd('\0') + ';' + dr["Other Postal Code"].ToString().TrimEnd('\0') + ';' + dr["Other Country/Region"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "ADR;POSTAL;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Personal Web Page"].ToString() != "")
                        {
                            out1 = dr["Personal Web Page"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "URL;HOME;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Business Web Page"].ToString() != "")
                        {
                            out1 = dr["Business Web Page"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "URL;WORK;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["E-mail Address"].ToString() != "")
                        {
                            out1 = dr["E-mail Address"].ToString().TrimEnd('\0');
                            // The untrimmed e-mail address replaces Name as the file name, so
                            // contacts that have an address are saved under it.
                            strDisplayName = dr["E-mail Address"].ToString();
                            strvCard += Environment.NewLine + "EMAIL;PREF;INTERNET;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Alternate Emails"].ToString() != "")
                        {
                            out1 = dr["Alternate Emails"].ToString().TrimEnd('\0');
                            // Alternate addresses are split on semicolons and each becomes a
                            // non-preferred EMAIL line; an empty piece, as from a trailing
                            // semicolon, still produces a line.
                            string[] altMail = out1.Split(';');
                            for (int i = 0; i < altMail.Length; i++)
                            {
                                // Pieces equal to the untrimmed primary address are skipped so it
                                // is not listed twice.
                                if (altMail[i] != dr["E-mail Address"].ToString())
                                {
                                    strvCard += Environment.NewLine + "EMAIL;INTERNET;ENCODING=QUOTED-PRINTABLE:" + altMail[i].TrimEnd('\0');
                                }
                            } 

                        }
                        if (dr["IM Address"].ToString() != "")
                        {
                            out1 = dr["IM Address"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "X-MS-IMADDRESS:" + out1;
                        }
                        if (dr["Manager"].ToString() != "")
                        {
                            out1 = dr["Manager"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "X-MS-MANAGER:" + out1;
                        }
                        if (dr["Assistant"].ToString() != "")
                        {
                            out1 = dr["Assistant"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "X-MS-ASSISTANT:" + out1;
                        }
                        if (dr["Spouse"].ToString() != "")
                        {
                            out1 = dr["Spouse"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "X-MS-SPOUSE:" + out1;
                        }
                        if (dr["Birthday"].ToString() != "")
                        {
                            try
                            {
                                // A value Convert.ToDateTime cannot parse is caught and logged
                                // here, so only the BDAY line is dropped and the rest of the card
                                // continues.
                                DateTime bdate = Convert.ToDateTime(dr["Birthday"]);
                                // The month is padded to two digits and the day is not; 5 March
                                // 1990 gives BDAY:1990-03-5.
                                strvCard += Environment.NewLine + "BDAY:" + bdate.Year + "-" + (bdate.Month.ToString().Length == 2 ? bdate.Month.ToString() : '0' + bdate.Month.ToString()) + "-" + bdate.Day;

                            }
                            catch (Exception exception)
                            {
                                MessageClass.m_objLogFile.Error("Contacts Class -> ExportDataTabletoVCard() :: " + exception.Message);
                                MessageClass.m_objLogFile.Error("Stack Strace :: " + exception.StackTrace);
                            }
                        }
                        if (dr["Anniversary"].ToString() != "")
                        {
                            try
                            {
                                DateTime aniDate = Convert.ToDateTime(dr["Anniversary"]);
                                // Same date layout as the birthday, written under X-MS-ANNIVERSARY
                                // with its own catch for unparsable values.
                                strvCard += Environment.NewLine + "X-MS-ANNIVERSARY:" + aniDate.Year + "-" + (aniDate.Month.ToString().Length == 2 ? aniDate.Month.ToString() : '0' + aniDate.Month.ToString()) + "-" + aniDate.Day;

                            }
                            catch (Exception exception)
                            {
                                MessageClass.m_objLogFile.Error("Contacts Class -> ExportDataTabletoVCard() :: " + exception.Message); MessageClass.m_objLogFile.Error("Stack Strace :: " + exception.StackTrace);
                            }
                        }
                        if (dr["Notes"].ToString() != "")
                        {
                            out1 = dr["Notes"].ToString().TrimEnd('\0');
                            // Line breaks in notes become spaces so the NOTE property stays on one
                            // line of the card.
                            out1 = out1.Replace(Environment.NewLine, " ");
                            strvCard += Environment.NewLine + "NOTE;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        if (dr["Nickname"].ToString() != "")
                        {
                            out1 = dr["Nickname"].ToString().TrimEnd('\0');
                            strvCard += Environment.NewLine + "NICKNAME;ENCODING=QUOTED-PRINTABLE:" + out1;
                        }
                        // Rows.Count cannot be zero inside the loop; for the 3rd of 7 rows
                        // iProgress is 300 / 7 = 42.
                        iCount = iCount + 1;
                        iProgress = (iCount * 100) / p_dataTableObj.Rows.Count;

                        // The photo column text is placed on its own line after the PHOTO header,
                        // followed by a blank line before END:VCARD.
                        if (dr["ImageByteArray"].ToString() != "")
                        {
                            out1 = dr["ImageByteArray"].ToString().TrimEnd('\0');

                            strvCard = strvCard +
                                Environment.NewLine + "PHOTO;ENCODING=BASE64;TYPE=JPEG:" + Environment.NewLine + out1 + Environment.NewLine;

                        }
                        strvCard += Environment.NewLine + "END:VCARD";
                        strvCard += Environment.NewLine;

                        // The null check lets the export run with no subscribers attached.
                        if (OnContactEvent != null)
                            OnContactEvent(iCount);

                       
                    }
                    catch (Exception exc)
                    {
                        // The failing row is reported by its count, and its name and address are
                        // then written to the error CSV through writeToFile.
                        MessageClass.m_objLogFile.Fatal("exportDataTableToVCARD: Exception exporting contacts no:" + iCount + "; Exception 1: " + exc.Message);
                        try
                        {
                            String sName = "";
                            String sEmail = "";
                            // A database null cell is DBNull rather than null and turns into an
                            // empty string; a missing column throws again and is handled by the
                            // inner catch.
                            if (dr["Name"] != null)
                                sName = dr["Name"].ToString();
                            if (dr["E-mail Address"] != null)
                                sEmail = dr["E-mail Address"].ToString();
                            writeToFile(sUsername, sName, sEmail, exc.Message);
                        }
                        catch (Exception exc1)
                        {
                            MessageClass.m_objLogFile.Error("exportDataTableToVCARD:error writing file:" + iCount + "; Exception 1: " + exc1.Message);
                        }
                    }
                    // This runs after the try and catch, so a row whose card building threw is
                    // still saved with whatever text was built before the failure.
                    SaveSingleVCard(p_strDestPath, strvCard, strDisplayName);
                    strvCard = "";

                }
                MessageClass.m_objLogFile.Error("Contact log:- Contacts-->ExportDataTableToVCARD()  Out Sucessfully.");
            }
            catch (Exception exc)
            {
                // Errors outside a single row end the loop; the method still returns true.
                MessageClass.m_objLogFile.Fatal("exportDataTableToVCARD: Exception exporting contacts no:" + exc.Message);
            }
            iProgress = 100;

            return true;
        }

        /// <summary>
        /// Writes the given text to one file named after the cleaned user name in strDestination,
        /// deleting any existing file of that name first, and returns false after logging if any
        /// step throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveVCard(string strDestination, string data)
        {
            try
            {
                String fileName = sUsername;
                foreach (char c in f_invalid)
                    fileName = fileName.Replace(c, '_');

                strDestination = strDestination + "\\" + fileName + ".vcf";

                if (File.Exists(strDestination))
                {
                    File.Delete(strDestination);
                }
                FileStream fs = File.Create(strDestination);
                BinaryWriter bw = new BinaryWriter(fs, System.Text.Encoding.ASCII);
                // BinaryWriter.Write with a byte array writes the bytes unchanged, so the file
                // content is the system default encoding of data; the ASCII encoding given to the
                // writer plays no part here.
                bw.Write(System.Text.Encoding.Default.GetBytes(data));
                bw.Close();
                fs.Close();
                MessageClass.m_objLogFile.Error("Contact log:- Contacts-->SaveVCard(string strDestination, string data)  Out Sucessfully.");
            }
            catch (System.Exception exe)
            {
                MessageClass.m_objLogFile.Fatal("Couldn't create file " + strDestination + " Exception : " + exe.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves one card under the cleaned display name or address, never overwriting an existing
        /// file; on failure the error is recorded in the error CSV and log, and false is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveSingleVCard(string strDestination, string data, string sEmail)
        {
            try
            {
                foreach (char c in f_invalid)
                    sEmail = sEmail.Replace(c, '_');

                string strBase = strDestination + "\\" + sEmail;
                strDestination = strBase + ".vcf";

                int iSuffix = 0;
                // Suffixes count up until a free name is found; if a_b.vcf and a_b_1.vcf exist,
                // the card goes to a_b_2.vcf. An empty name gives .vcf, then _1.vcf and so on.
                while (File.Exists(strDestination))
                {
                    strDestination = strBase + "_" + (++iSuffix) + ".vcf";
                }
                FileStream fs = File.Create(strDestination);
                BinaryWriter bw = new BinaryWriter(fs, System.Text.Encoding.ASCII);
                bw.Write(System.Text.Encoding.Default.GetBytes(data));
                bw.Close();
                fs.Close();
            }
            catch (System.Exception exe)
            {
                try
                {
                    // The cleaned name is passed as both contact name and contact email, because
                    // the original name is no longer available here.
                    writeToFile(sUsername, sEmail, sEmail, exe.Message);
                }
                catch (Exception exc)
                {
                    MessageClass.m_objLogFile.Error("SaveSingleVCard WritetoFile: "+exc.Message);
                    MessageClass.m_objLogFile.Error("StackTrace : "+exc.StackTrace);
                }
                MessageClass.m_objLogFile.Fatal("Couldn't create file " + strDestination + " Exception : " + exe.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends one line per failure to ContactsError.csv in MessageClass.sDestination, writing
        /// the header row only when it creates the file; its own errors are logged and not
        /// rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void writeToFile(string UserName, string ContactName, string ContactEmail, string reason)
        {
            try
            {
                TextWriter tWriter = null;
                String strDestPath = null;

                strDestPath = MessageClass.sDestination;
                strDestPath += "\\ContactsError.csv";
                // The header is written only for a new file, so each later call appends data rows
                // beneath it.
                if (!System.IO.File.Exists(strDestPath))
                {
                    tWriter = new StreamWriter(strDestPath);
                    tWriter.WriteLine("UserName,Contact Name,Contact Email,Reason");
                }
                else
                    tWriter = new StreamWriter(strDestPath, true);

                // Fields are joined with plain commas and no quoting.
                tWriter.WriteLine(UserName + "," + ContactName + "," + ContactEmail + "," + reason);
                tWriter.Flush();
                tWriter.Close();
                MessageClass.m_objLogFile.Error("Contact log:- Contacts-->WriteToFile()  Successfully out.");
            }
            catch (Exception e)
            {
                MessageClass.m_objLogFile.Error("Function:Contacts class -> writeToFile");
                MessageClass.m_objLogFile.Error("Message : " + e.Message);
                MessageClass.m_objLogFile.Error("StackTrace : " + e.StackTrace);
            }
        }
    }
}

/*
 * Turns an appointment item into an MSG file by way of a temporary EML file. The constructor loads
 * a property table from an XML file under the application path. GetPropertiesInHtmlFormat walks
 * that table and, for each entry marked ShowInMSG, has AppendPropertyNameAndValueInHtmlFormat
 * write the matching appointment field into an HTML table. SaveCalendar stores the disk-full flag
 * and calls convertCalToMSG, which validates the parameters, builds the HTML body, writes it with
 * the attachments to an EML file in a temporary folder, converts that to MSG at the destination
 * and deletes the EML file. Drive-full notices from the helper object, and IOExceptions whose
 * message reports a full disk, are passed on through eDriveFullInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using TORTEZA;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using System.Text;

namespace MSGWriter
{
    class CalendarToMSGConverter
    {
        #region EventConsumption
        public delegate void ExportDriveFullInfo();
        /// <summary>
        /// Raised with no arguments when the helper reports a full drive, or when the conversion
        /// catches an IOException with the disk-full message.
        /// </summary>
        public event ExportDriveFullInfo eDriveFullInfo;
        #endregion

        #region Private Variables
        /// <summary>
        /// Helper that validates input, builds the HTML pieces, creates the EML file and converts
        /// it to MSG; created in the constructor, and its own drive-full event is forwarded through
        /// objMethods_eDriveFullInfo.
        /// </summary>
        Methods objMethods;
        /// <summary>
        /// Maps property names to display details and is loaded once from the calendar properties
        /// XML; its iteration order sets the row order of the HTML table.
        /// </summary>
        Dictionary<string, PropertyDetails> m_dictPropertyDetails;
        /// <summary>
        /// Holds the disk-full flag from the latest SaveCalendar call; the EML check and the MSG
        /// conversion read it from here rather than from a parameter.
        /// </summary>
        private bool m_DiskFullInfo;
        #endregion
        
        #region Constructor
        public CalendarToMSGConverter()
        {
            try
            {
                // Logging is configured first, so failures while creating the helper or reading
                // the XML can be written to the log.
                log4net.Config.XmlConfigurator.Configure();
                objMethods = new Methods();
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);
                // Setting an empty dictionary first means the field is not null if reading the XML
                // throws on the next line; the HTML table then simply has no property rows.
                m_dictPropertyDetails = new Dictionary<string, PropertyDetails>();
                m_dictPropertyDetails = objMethods.GetPropertyDetailsFromXMLFile(Path.Combine(objMethods.getApplicationPath(), "XML", MessageClass.CalendarPropertiesXmlFileName));
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the object is still created and later
                // calls work with whatever fields were set.
                MessageClass.ObjLogger.Error("CalendarToMSGConverter->CalendarToMSGConverter :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
               
            }
        }
        #endregion

        #region Private Methods
        #region objMethods Events
        private void objMethods_eDriveFullInfo()
        {
            try
            {
                // With no subscribers the event field is null and invoking it would throw, hence
                // the check.
                if (eDriveFullInfo != null)
                {
                    eDriveFullInfo();
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("CalendarToMSGConverter->objMethods_eDriveFullInfo :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
        }
        #endregion
        #endregion

        #region Methods

        #region SaveCalendar
        /// <summary>
        /// Entry point for calendar items; returns true when the EML check or the direct MSG
        /// conversion succeeds. The out values are preset so they are defined even if the
        /// conversion throws, and SavedFilePath is only filled when the direct EML to MSG path
        /// runs.
        /// </summary>
        internal Boolean SaveCalendar(CreateParams ObjParams, out string SavedFilePath, Boolean p_DiskFullInfo, out bool FileNameChanged, out string OriginalFilePath)
        {
            Boolean retValue = false;
            // Must be stored before convertCalToMSG runs, because that method reads the field.
            m_DiskFullInfo = p_DiskFullInfo;
            SavedFilePath = null;
            FileNameChanged = false;
            OriginalFilePath = null;
            try
            {
                retValue = convertCalToMSG( ObjParams, out SavedFilePath, out FileNameChanged, out OriginalFilePath);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("CalendarToMSGConverter->SaveCalendar :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
            }
            return retValue;
        }
        #endregion

        #region convertCalToMSG
        /// <summary>
        /// Returns false, after logging, at the first failed step: validation, empty HTML, temp
        /// folder or EML file. When an exception is caught, the method returns whatever retValue
        /// held at that moment.
        /// </summary>
        private Boolean convertCalToMSG(CreateParams ObjParams, out string SavedFilePath, out bool FileNameChanged, out string OriginalFilePath)
        {
            Boolean retValue = false;
            string strHtmlBody = null;
            Boolean blnEmlFolderPath = false;
            string strEmlFolderPath = null;
            string strEmlFilePath = null;
            Boolean blnEmlSuccess = false;
            string strSavedFilePath = null;
            FileNameChanged = false;
            OriginalFilePath = null;
            SavedFilePath = null;
            try
            {
                // Destination folder, file name, item and temp folder are checked together; a
                // false result ends the conversion with false.
                Boolean blnRetVal = objMethods.ValidateParameters(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension, ObjParams.objGenericMsgItem, ObjParams.TempStorageFolderPath);
                if (!blnRetVal)
                {
                    return retValue;
                }
                // The cleaned name is used for both the EML file name and the MSG file name.
                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);
                // The cast requires the generic item to be an AppointmentItem; any other type
                // throws and is logged by the outer catch.
                strHtmlBody = GetPropertiesInHtmlFormat(((AppointmentItem)ObjParams.objGenericMsgItem), ObjParams.CssStyleSheetFilePath);
                if (string.IsNullOrEmpty(strHtmlBody))
                {
                    MessageClass.ObjLogger.Error("CalendarToMSGConverter->convertCalToMSG :: " + MessageClass.ErrMsg_HtmlFormat_Is_Null);
                    return retValue;
                }
                // Success is reported through blnEmlFolderPath; the returned folder path is only
                // passed on to the EML creation.
                strEmlFolderPath = objMethods.CreateFolderForTempStoringEmlFiles(ObjParams.TempStorageFolderPath, out blnEmlFolderPath);
                if (!blnEmlFolderPath)
                {
                    MessageClass.ObjLogger.Error("CalendarToMSGConverter->convertCalToMSG :: " + MessageClass.ErrMsg_UnableToCreateEmlFolder + "Eml Folder Path: '" + ObjParams.TempStorageFolderPath.TrimEnd('\\') + "\\" + MessageClass.TempEmlFolderName + "'");
                    return retValue;
                }
                // If the first EML attempt throws before setting the success flag, a second
                // attempt is made with an extra false argument; an exception from that retry
                // reaches the outer catch.
                try
                {
                    strEmlFilePath = objMethods.CreateTemporaryEmlFileWithHtmlBody((strHtmlBody), ((AppointmentItem)ObjParams.objGenericMsgItem).Attachments, ObjParams.TempStorageFolderPath, strEmlFolderPath, ObjParams.DestinationFileNameWithoutExtension, out blnEmlSuccess);
                }
                catch
                {
                    if (!blnEmlSuccess)
                    {
                        strEmlFilePath = objMethods.CreateTemporaryEmlFileWithHtmlBody((strHtmlBody), ((AppointmentItem)ObjParams.objGenericMsgItem).Attachments, ObjParams.TempStorageFolderPath, strEmlFolderPath, ObjParams.DestinationFileNameWithoutExtension, out blnEmlSuccess,false);
                    }
                }
                // Covers both an attempt that returned without success and a retry that did not
                // succeed.
                if (!blnEmlSuccess)
                {
                    MessageClass.ObjLogger.Error("CalendarToMSGConverter->convertCalToMSG :: " + MessageClass.ErrMsg_UnableToCreateEmlFile + "Eml File Path: " + ObjParams.TempStorageFolderPath.TrimEnd('\\') + "\\" + MessageClass.TempEmlFolderName + "\\" + ObjParams.DestinationFileNameWithoutExtension + ".eml");
                    return retValue;
                }
                // A true result here is taken as the final result, and the direct conversion below
                // is skipped; strSavedFilePath is still null at this point.
                retValue = objMethods.CheckEmbededAttachment(strEmlFilePath, ObjParams.TempStorageFolderPath, strSavedFilePath, m_DiskFullInfo);
                if (!retValue)
                {
                    objMethods.ValidateParameters(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension, ObjParams.objGenericMsgItem);
                    if (!blnRetVal)
                    {
                        return retValue;
                    }
                    ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);
                    Boolean blnIsShortPath = false;
                    // The flag filled here is returned as FileNameChanged, and OriginalFilePath is
                    // the destination path built the same way, so the caller can compare it with
                    // SavedFilePath.
                    strSavedFilePath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath, Path.Combine(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension), false, out blnIsShortPath);
                    // The path is passed by ref, so SavedFilePath takes whatever value the
                    // conversion leaves in it.
                    retValue = objMethods.ConvertEmlToMSG(strEmlFilePath, ref strSavedFilePath, m_DiskFullInfo);
                    SavedFilePath = strSavedFilePath;
                    FileNameChanged = blnIsShortPath;
                    OriginalFilePath = Path.Combine(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension);
                }
                // The temporary EML file is deleted after either outcome, but only when no
                // exception was thrown before this point.
                objMethods.DeleteFile(strEmlFilePath);
            }
            catch (IOException ioEx)
            {
                // A full disk is recognised only by this exact English text in the message; other
                // IOExceptions are just logged.
                if (ioEx.Message.Contains("There is not enough space on the disk."))
                {
                    objMethods_eDriveFullInfo();
                }
                MessageClass.ObjLogger.Error("CalendarToMSGConverter->convertCalToMSG :: ", ioEx);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ioEx.StackTrace);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("CalendarToMSGConverter->convertCalToMSG :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
                strHtmlBody = null;
                strEmlFolderPath = null;
                strEmlFilePath = null;
                strSavedFilePath = null;
            }
            return retValue;
        }
        #endregion

        #region GetPropertiesInHtmlFormat
        /// <summary>
        /// Builds the body as the helper's header for the CSS path, the subject as a centred
        /// heading, one table row per visible property, then the helper's footer. Every line is
        /// then rewritten with &lt;br&gt; appended and its line break dropped, so
        /// "&lt;tr&gt;\r\n&lt;td&gt;" becomes "&lt;tr&gt;&lt;br&gt;&lt;td&gt;&lt;br&gt;". Returns
        /// null if anything throws, which convertCalToMSG treats as failure.
        /// </summary>
        private string GetPropertiesInHtmlFormat(AppointmentItem objAppointItem, string CSSFilePath)
        {
            StringBuilder sbHtmlBody = new StringBuilder();
            StringReader sr=null;
            StringWriter sw=null;
            try
            {
                objMethods.AddHtmlHeaderDetails(CSSFilePath, ref sbHtmlBody);
                sbHtmlBody.Append("<h1 align=center>" + objAppointItem.Subject + "</h1>");
                sbHtmlBody.Append("<table border=1 align=center>");
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, PropertyDetails> keyvalue in m_dictPropertyDetails)
                    {
                        // Entries with ShowInMSG false are left out of the table.
                        if (keyvalue.Value.ShowInMSG)
                        {
                            AppendPropertyNameAndValueInHtmlFormat(objAppointItem, keyvalue.Value, ref sbHtmlBody);
                        }
                    }
                }
                objMethods.AddHtmlFooterDetails(ref sbHtmlBody);
                sr = new StringReader(sbHtmlBody.ToString());
                sw = new StringWriter();
                // Peek returns -1 only at the end of the text, so every line, including a last
                // line without a newline, gets exactly one <br>.
                while (sr.Peek() > -1)
                {
                    string strVal = sr.ReadLine();
                    sw.Write(strVal + "<br>");
                }
                string strHTMLBody = sw.GetStringBuilder().ToString();
                return strHTMLBody;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("CalendarToMSGConverter->GetPropertiesInHtmlFormat :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                sbHtmlBody = null;
                objAppointItem = null;
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }
                if (sw!=null)
                {
                    sw.Close();
                    sw=null;
                }
            }
            return null;
        }
        #endregion

        #region AppendPropertyNameAndValueInHtmlFormat
        /// <summary>
        /// Chooses how to render one property by its lower-cased Name. Cases that set blnIsHandled
        /// compute a string that is added by the single call after the switch. The default case
        /// reads the field by name and adds it only when the value is non-null, and
        /// recurrenceobject writes its own rows. Any error is logged and the property is skipped.
        /// </summary>
        private void AppendPropertyNameAndValueInHtmlFormat(AppointmentItem objAppointmentItem, PropertyDetails objPropDetails, ref StringBuilder sb)
        {
            string strValue = null;
            Boolean blnIsHandled = false;
            object obValue = null;
            try
            {
                // The match ignores case, so an XML name such as "RTFBody" reaches the rtfbody
                // case.
                switch (objPropDetails.Name.ToLower())
                {
                    case "appoinmenttype":
                        strValue = objMethods.GetAppointmentString(objAppointmentItem.AppoinmentType);
                        blnIsHandled = true;
                        break;
                    case "attachments":
                        strValue = objMethods.GetAttachmentNames(objAppointmentItem.Attachments);
                        blnIsHandled = true;
                        break;
                    case "busystatus":
                        strValue = objMethods.GetBusyString(objAppointmentItem.BusyStatus);
                        blnIsHandled = false;
                        break;
                    case "importance":
                        strValue = objMethods.GetImportanceString(objAppointmentItem.Importance);
                        blnIsHandled = true;
                        break;
                    case "ipmclass":
                        strValue = objMethods.GetIPMClassString(objAppointmentItem.IPMClass);
                        blnIsHandled = true;
                        break;
                    case "recurrencetype":
                        strValue = objMethods.GetRecurrenceTypeString(objAppointmentItem.RecurrenceType);
                        break;
                    case "recurrenceobject":
                        blnIsHandled = false;
                        // The helper writes the recurrence rows straight into sb and also receives
                        // the property table.
                        objMethods.AppendRecurrenceProperties(objAppointmentItem.RecurrenceObject, ref sb, m_dictPropertyDetails);
                        break;
                    case "rtfscript":
                        // Shows the raw RTF text, while the rtfbody case shows it converted.
                        blnIsHandled = true;
                        strValue = objAppointmentItem.RTFBody;
                        break;
                    case "rtfbody":
                        blnIsHandled = true;
                        strValue = objMethods.ConvertRtfToHtml(objAppointmentItem.RTFBody);
                        // If the RTF to HTML conversion gives null or empty text, plain text taken
                        // from the RTF is used instead.
                        if (string.IsNullOrEmpty(strValue))
                        {
                            strValue = objMethods.GetPlainTextFromRtfScript(objAppointmentItem.RTFBody);
                        }
                        break;
                    default:
                        blnIsHandled = false;
                        // Reads the appointment member named by the XML entry; a null value
                        // produces no row.
                        obValue = objMethods.GetFieldValue(objAppointmentItem, objPropDetails.Name);
                        if (obValue != null)
                            objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, obValue, ref sb);
                        break;
                }
                if (blnIsHandled)
                    objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, strValue, ref sb);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("CalendarToMSGConverter->AppendPropertyNameAndValueInHtmlFormat :: ", ex);
            }
            finally
            {
                objAppointmentItem = null;
                objPropDetails = null;
            }
        }
        #endregion
        #endregion
    }
}

/*
 * Turns a contact item into an MSG file by way of a temporary EML file. The constructor loads a
 * property table from the contact properties XML. GetPropertiesInHtmlFormat renders every entry
 * marked ShowInMSG as a row of an HTML table through AppendPropertyNameAndValueInHtmlFormat.
 * SaveContact stores the disk-full flag and calls convertContactToMSG, which validates the input,
 * builds the HTML, writes it with the attachments to an EML file and hands the final MSG
 * conversion to the helper before deleting the EML file. Drive-full notices from the helper, and
 * disk-full IOExceptions, are raised again through eDriveFullInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TORTEZA;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using System.Text;

namespace MSGWriter
{
    class ContactToMSGConverter
    {

        #region EventConsumption
        public delegate void ExportDriveFullInfo();
        /// <summary>
        /// Raised with no arguments when a full drive is reported or detected during conversion.
        /// </summary>
        public event ExportDriveFullInfo eDriveFullInfo;
        #endregion

        #region Private Variables
        /// <summary>
        /// Helper used for validation, HTML building, EML creation and MSG conversion; its
        /// drive-full event is forwarded through objMethods_eDriveFullInfo.
        /// </summary>
        Methods objMethods;
        /// <summary>
        /// Property table from the contact XML; its iteration order sets the row order in the HTML
        /// table.
        /// </summary>
        Dictionary<string, PropertyDetails> m_dictPropertyDetails;
        /// <summary>
        /// Disk-full flag from the latest SaveContact call, read by the EML check and the
        /// conversion.
        /// </summary>
        private bool m_DiskFullInfo;
        #endregion

        #region Constructor
        public ContactToMSGConverter()
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure();
                objMethods = new Methods();
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);
                // No empty dictionary is assigned first, so if loading throws the field stays null
                // and the HTML table has no property rows.
                m_dictPropertyDetails = objMethods.GetPropertyDetailsFromXMLFile(Path.Combine(objMethods.getApplicationPath(), "XML", MessageClass.ContactPropertiesXmlFileName));
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("ContactToMSGConverter->ContactToMSGConverter :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
               
            }
        }
        #endregion

        #region Private
        #region objMethods Events
        private void objMethods_eDriveFullInfo()
        {
            try
            {
                // With no subscribers the event field is null, so it is only invoked after this
                // check.
                if (eDriveFullInfo != null)
                {
                    eDriveFullInfo();
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("ContactToMSGConverter->objMethods_eDriveFullInfo :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
        }
        #endregion
      
        #endregion

        #region Methods

        #region SaveContact
        /// <summary>
        /// Entry point for contact items; the out values are preset so they are defined even if the
        /// conversion throws. The flag must be stored before the conversion runs, because the
        /// conversion reads the field.
        /// </summary>
        internal Boolean SaveContact(CreateParams ObjParams, out string SavedFilePath, Boolean p_DiskFullInfo, out bool FileNameChanged, out string OriginalFilePath)
        {
            Boolean retValue = false;
            SavedFilePath = null;
            FileNameChanged = false;
            OriginalFilePath = null;
            m_DiskFullInfo = p_DiskFullInfo;
            try
            {
                retValue = convertContactToMSG(ObjParams, out SavedFilePath, out FileNameChanged, out OriginalFilePath);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("ContactToMSGConverter->SaveContact :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
            }
            return retValue;
        }

       

        #endregion

        #region convertContactToMSG
        /// <summary>
        /// Returns false, after logging, at the first failed step. Otherwise the result comes from
        /// the embedded-attachment check or, when that is false, from the helper's contact
        /// conversion.
        /// </summary>
        private Boolean convertContactToMSG(CreateParams ObjParams, out string SavedFilePath, out bool FileNameChanged, out string OriginalFilePath)
        {
            Boolean retValue = false;
            string strHtmlBody = null;
            string strEmlFolderPath = null;
            FileNameChanged = false;
            OriginalFilePath = null;
            Boolean blnEmlFolderPath = false;
            Boolean blnEmlSuccess = false;
            string strEmlFilePath = null;
            string strSavedFilePath = null;
            SavedFilePath = null;
            try
            {
                // Destination folder, file name, item and temp folder are checked together; a
                // false result ends the conversion.
                Boolean blnRetVal = objMethods.ValidateParameters(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension, ObjParams.objGenericMsgItem, ObjParams.TempStorageFolderPath);
                if (!blnRetVal)
                {
                    return retValue;
                }
                // The cleaned name is used for the EML file and is passed inside ObjParams to the
                // final conversion.
                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);
                // The cast requires a ContactItem; any other item type throws and is logged by the
                // outer catch.
                strHtmlBody = GetPropertiesInHtmlFormat(((ContactItem)ObjParams.objGenericMsgItem), ObjParams.CssStyleSheetFilePath);
                if (string.IsNullOrEmpty(strHtmlBody))
                {
                    MessageClass.ObjLogger.Error("ContactToMSGConverter->convertContactToMSG :: " + MessageClass.ErrMsg_HtmlFormat_Is_Null);
                    return retValue;
                }
                strEmlFolderPath = objMethods.CreateFolderForTempStoringEmlFiles(ObjParams.TempStorageFolderPath, out blnEmlFolderPath);
                if (!blnEmlFolderPath)
                {
                    MessageClass.ObjLogger.Error("ContactToMSGConverter->convertContactToMSG :: " + MessageClass.ErrMsg_UnableToCreateEmlFolder + "Eml Folder Path: '" + ObjParams.TempStorageFolderPath.TrimEnd('\\') + "\\" + MessageClass.TempEmlFolderName + "'");
                    return retValue;
                }
                // If the first EML attempt throws before setting the success flag, it is retried
                // once with an extra false argument.
                try
                {
                    strEmlFilePath = objMethods.CreateTemporaryEmlFileWithHtmlBody((strHtmlBody), ((ContactItem)ObjParams.objGenericMsgItem).Attachments, ObjParams.TempStorageFolderPath, strEmlFolderPath, ObjParams.DestinationFileNameWithoutExtension, out blnEmlSuccess);
                }
                catch
                {
                    if (!blnEmlSuccess)
                    {
                        strEmlFilePath = objMethods.CreateTemporaryEmlFileWithHtmlBody((strHtmlBody), ((ContactItem)ObjParams.objGenericMsgItem).Attachments, ObjParams.TempStorageFolderPath, strEmlFolderPath, ObjParams.DestinationFileNameWithoutExtension, out blnEmlSuccess,false);
                    }
                }
                if (!blnEmlSuccess)
                {
                    MessageClass.ObjLogger.Error("ContactToMSGConverter->convertContactToMSG :: " + MessageClass.ErrMsg_UnableToCreateEmlFile + "Eml File Path: " + ObjParams.TempStorageFolderPath.TrimEnd('\\') + "\\" + MessageClass.TempEmlFolderName + "\\" + ObjParams.DestinationFileNameWithoutExtension + ".eml");
                    return retValue;
                }
                // A true result skips the helper conversion, and the out values then stay null and
                // false.
                retValue = objMethods.CheckEmbededAttachment(strEmlFilePath, ObjParams.TempStorageFolderPath, strSavedFilePath, m_DiskFullInfo);
                if (!retValue)
                {
                    // The helper receives the whole parameter object and the EML path, and fills
                    // SavedFilePath, FileNameChanged and OriginalFilePath itself.
                    retValue = objMethods.ConvertContactToMSG(ObjParams, out SavedFilePath, strEmlFilePath, m_DiskFullInfo, out FileNameChanged, out OriginalFilePath);
                 }
                // Deletes the temporary EML file after either outcome, unless an exception was
                // thrown earlier.
                objMethods.DeleteFile(strEmlFilePath);
            }
            catch (IOException ioEx)
            {
                // Only this exact message text raises the drive-full event; other IOExceptions are
                // just logged.
                if (ioEx.Message.Contains("There is not enough space on the disk."))
                {
                    objMethods_eDriveFullInfo();
                }
                MessageClass.ObjLogger.Error("ContactToMSGConverter->convertContactToMSG :: ", ioEx);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ioEx.StackTrace);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("ContactToMSGConverter->convertContactToMSG :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
                strSavedFilePath = null;
            }
            return retValue;
        }
        #endregion

        #region GetPropertiesInHtmlFormat
        /// <summary>
        /// Builds the header, the subject heading, one row per visible property and the footer,
        /// then appends &lt;br&gt; to each line and drops the line breaks, so "a\nb" becomes
        /// "a&lt;br&gt;b&lt;br&gt;". Returns null on any exception, and the caller treats that as
        /// failure.
        /// </summary>
        private string GetPropertiesInHtmlFormat(ContactItem objContactItem, string CSSFilePath)
        {
            StringBuilder sbHtmlBody = new StringBuilder();
            StringReader sr = null;
            StringWriter sw = null;
            try
            {
                objMethods.AddHtmlHeaderDetails(CSSFilePath, ref sbHtmlBody);
                sbHtmlBody.Append("<h1 align=center>" + objContactItem.Subject + "</h1>");
                sbHtmlBody.Append("<table border=1 align=center>");
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, PropertyDetails> keyvalue in m_dictPropertyDetails)
                    {
                        // Properties with ShowInMSG false are omitted.
                        if (keyvalue.Value.ShowInMSG)
                        {
                            AppendPropertyNameAndValueInHtmlFormat(objContactItem, keyvalue.Value, ref sbHtmlBody);
                        }
                    }
                }
                objMethods.AddHtmlFooterDetails(ref sbHtmlBody);
                sr = new StringReader(sbHtmlBody.ToString());
                sw = new StringWriter();
                // Peek reaches -1 only after the last line, so the final line also gets its <br>.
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
                MessageClass.ObjLogger.Error("ContactToMSGConverter->GetPropertiesInHtmlFormat :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                sbHtmlBody = null;
                objContactItem = null;
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }
                if (sw != null)
                {
                    sw.Close();
                    sw = null;
                }
            }
            return null;
        }
        #endregion

        #region AppendPropertyNameAndValueInHtmlFormat
        /// <summary>
        /// Picks the rendering by lower-cased Name. Handled cases build a string that is added
        /// after the switch, m_objcustompropertieshash writes its own rows, and the default case
        /// adds the field's value only when it is non-null. Errors are logged and the property is
        /// skipped.
        /// </summary>
        private void AppendPropertyNameAndValueInHtmlFormat(ContactItem objContactItem, PropertyDetails objPropDetails, ref StringBuilder sb)
        {
            string strValue=null;
            Boolean blnIsHandled=false;
            object obValue = null;
            try
            {
                switch (objPropDetails.Name.ToLower())
                {
                    case "attachments":
                        strValue = objMethods.GetAttachmentNames(objContactItem.Attachments);
                        blnIsHandled = true;
                        break;
                    case "importance":
                        strValue = objMethods.GetImportanceString(objContactItem.Importance);
                        blnIsHandled = true;
                        break;
                    case "ipmclass":
                        strValue = objMethods.GetIPMClassString(objContactItem.IPMClass);
                        blnIsHandled = true;
                        break;
                    case "m_objcustompropertieshash":
                        blnIsHandled = false;
                        // The custom property table is written straight into sb by the helper, so
                        // no row is added after the switch.
                        objMethods.AppendCustomProperties(objContactItem.m_objCustomPropertiesHash, ref sb);
                        break;
                    case "rtfbody":
                        blnIsHandled = true;
                        strValue = objMethods.ConvertRtfToHtml(objContactItem.RTFBody);
                        // When the RTF to HTML conversion is null or empty, plain text from the
                        // RTF is shown instead.
                        if (string.IsNullOrEmpty(strValue))
                        {
                            strValue = objMethods.GetPlainTextFromRtfScript(objContactItem.RTFBody);
                        }
                        break;
                    case "rtfscript":
                        // Shows the raw RTF, unlike the converted rtfbody case.
                        blnIsHandled = true;
                        strValue = objContactItem.RTFBody;
                        break;
                    default:
                        blnIsHandled = false;
                        // Reads the contact member named by the XML entry; a null value adds no
                        // row.
                        obValue = objMethods.GetFieldValue(objContactItem, objPropDetails.Name);
                        if (obValue != null)
                            objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, obValue, ref sb);
                        break;
                }
                if (blnIsHandled)
                    objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, strValue, ref sb);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("ContactToMSGConverter->AppendPropertyNameAndValueInHtmlFormat :: ", ex);
            }
            finally
            {
                objContactItem = null;
                objPropDetails = null;
            }
        }
        #endregion
       
        #endregion
    }
}

/*
 * Builds an MSG file from a journal item by way of a temporary EML file whose body is an HTML
 * table of the item's properties. The constructor loads the list of properties to show from an XML
 * file under the application folder, and that list drives GetPropertiesInHtmlFormat, which writes
 * one table row per entry flagged ShowInMSG through AppendPropertyNameAndValueInHtmlFormat.
 * convertJournalToMSG then validates the parameters, builds that HTML, writes the EML into a temp
 * folder, passes it to the shared Methods helper for MSG conversion, and deletes the EML
 * afterwards. Failures are logged and reported as a false result, and a full-disk IOException also
 * raises eDriveFullInfo.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using TORTEZA.Writer;
using log4net;
using TORTEZA.SysMessagingItems;
using MailBee.Outlook;
using System.IO;
using System.Xml.Serialization;
using MailBee.Mime;
using Aspose.Email;
using System.Collections.Generic;
using Aspose.Email.Mime;

namespace MSGWriter
{
    class JournalToMSGConverter
    {
        #region Variables
        /// <summary>
        /// Property details keyed by name, filled once by the constructor; the HTML rows follow
        /// this dictionary's enumeration order.
        /// </summary>
        Dictionary<string, PropertyDetails> m_dictPropertyDetails;
        Methods objMethods;
        /// <summary>
        /// Copy of the flag given to SaveJournal; convertJournalToMSG reads this field, not a
        /// parameter, when it calls the Methods helpers.
        /// </summary>
        bool m_diskFullInfo;
        #endregion
        /// <summary>
        /// Raised when a full disk is detected, either by Methods or by the IOException check in
        /// convertJournalToMSG.
        /// </summary>
        public delegate void ExportDriveFullInfo();
        public event ExportDriveFullInfo eDriveFullInfo;

        /// <summary>
        /// Any failure here is only logged, so objMethods or the property table can stay unset, and
        /// later calls then fail inside their own catch blocks.
        /// </summary>
        public JournalToMSGConverter()
        {
            try
            {
                // Configure log4net 
                log4net.Config.XmlConfigurator.Configure();
                objMethods = new Methods();
                // Forwards the helper's full-disk notice to this class's own subscribers.
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);
                m_dictPropertyDetails = new Dictionary<string, PropertyDetails>();
                // Replaces the empty dictionary created just above with the table read from the
                // XML folder under the application path.
                m_dictPropertyDetails = objMethods.GetPropertyDetailsFromXMLFile(Path.Combine(objMethods.getApplicationPath(), "XML", MessageClass.JournalPropertiesXmlFileName));
            }
            catch (Exception er)
            {
                MessageClass.ObjLogger.Error("JournalToMSGConverter->JournalToMSGConverter :: ", er);
                MessageClass.ObjLogger.Error(" StackTrace:: " + er.StackTrace);
            }
        }

        /// <summary>
        /// Relays the notice only when someone has subscribed; an exception thrown by a subscriber
        /// is logged here and does not abort the conversion.
        /// </summary>
        void objMethods_eDriveFullInfo()
        {
            try
            {
                if (this.eDriveFullInfo != null)
                {
                    this.eDriveFullInfo();
                }
            }
            catch (Exception er)
            {
                MessageClass.ObjLogger.Error("JournalToMSGConverter->objMethods_eDriveFullInfo :: ", er);
                MessageClass.ObjLogger.Error(" StackTrace:: " + er.StackTrace);
            }
        }

        /// <summary>
        /// Stores Properties of Journal Item
        /// </summary>
        internal bool SaveJournal(CreateParams ObjParams, out string SavedFilePath, bool p_DiskFullInfo,out bool FileNameChanged,out string OriginalFilePath)
        {
            bool blnRetVal = false;
            // Stored before conversion because convertJournalToMSG and its helper calls read the
            // field.
            m_diskFullInfo = p_DiskFullInfo;
            SavedFilePath = null;
            FileNameChanged = false;
            OriginalFilePath = null;
            try
            {
                // The out values are preset above, so the caller still gets null or false if the
                // conversion throws.
                blnRetVal = convertJournalToMSG(ObjParams, out SavedFilePath, out FileNameChanged,out OriginalFilePath);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("JournalToMSGConverter->SaveJournal :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
            finally
            {
                // Clears only this method's local copy of the reference; the caller's object is
                // untouched.
                ObjParams = null;
            }
            return blnRetVal;
        }

        /// <summary>
        /// Returns true only when CheckEmbededAttachment or ConvertMailToMSG reports success; each
        /// early return below yields false.
        /// </summary>
        private bool convertJournalToMSG(CreateParams ObjParams, out string SavedFilePath,out bool FileNameChanged, out string OriginalFilePath)
        {
            bool isSavedAsMsg = false;
            string strHtmlFormat = null;
            bool blnRetVal = false;
            string strEmlFolderPath = null;
            string strTempEmlFilePath = null;
            string strEmbededAttachmentFolder = null;
            FileNameChanged = false;
            OriginalFilePath = null;
            SavedFilePath = null;
            try
            {
                // Validate Journal Path
                blnRetVal = objMethods.ValidateParameters(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension, ObjParams.objGenericMsgItem, ObjParams.TempStorageFolderPath);
                // A validation failure returns false without logging anything here.
                if (!blnRetVal)
                {
                    return isSavedAsMsg;
                }
                // The cleaned name is written back into ObjParams, so both the EML name and the
                // later MSG conversion use it.
                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);
                // The item must be a JournalItem; any other type throws InvalidCastException,
                // which the general catch logs.
                strHtmlFormat = GetPropertiesInHtmlFormat((JournalItem)ObjParams.objGenericMsgItem,ObjParams.CssStyleSheetFilePath);

                // GetPropertiesInHtmlFormat returns null after any internal exception, so an empty
                // result here means building the body failed.
                if (string.IsNullOrEmpty(strHtmlFormat))
                {
                    MessageClass.ObjLogger.Error("JournalToMSGConverter->convertJournalToMSG :: " + MessageClass.ErrMsg_HtmlFormat_Is_Null);
                    return isSavedAsMsg;
                }

                // Create a temporary eml file
                strEmlFolderPath = objMethods.CreateFolderForTempStoringEmlFiles(ObjParams.TempStorageFolderPath, out blnRetVal);
                if (!blnRetVal)
                {
                    // The logged path is rebuilt from TempStorageFolderPath and TempEmlFolderName,
                    // not taken from the value returned above.
                    MessageClass.ObjLogger.Error("JournalToMSGConverter->convertJournalToMSG :: " + MessageClass.ErrMsg_UnableToCreateEmlFolder + "Eml Folder Path: '" + ObjParams.TempStorageFolderPath.TrimEnd('\\') + "\\" + MessageClass.TempEmlFolderName + "'");
                    return isSavedAsMsg;
                }

                bool isEmlCreated = false;
                // The first attempt uses the helper's default for its last argument.
                try
                {
                    strTempEmlFilePath = objMethods.CreateTemporaryEmlFileWithHtmlBody(strHtmlFormat, ((GenericMessageItem)ObjParams.objGenericMsgItem).Attachments, ObjParams.TempStorageFolderPath, strEmlFolderPath, ObjParams.DestinationFileNameWithoutExtension, out isEmlCreated);
                }
                catch
                {
                    // If the first call threw before reporting success, it is retried once with
                    // false as the last argument; an exception from the retry goes to the outer
                    // catch blocks.
                    if (!isEmlCreated)
                    {
                        strTempEmlFilePath = objMethods.CreateTemporaryEmlFileWithHtmlBody(strHtmlFormat, ((GenericMessageItem)ObjParams.objGenericMsgItem).Attachments, ObjParams.TempStorageFolderPath, strEmlFolderPath, ObjParams.DestinationFileNameWithoutExtension, out isEmlCreated, false);
                    }
                }

                // Also covers a first call that returned normally but did not report success.
                if (!isEmlCreated)
                {
                    MessageClass.ObjLogger.Error("JournalToMSGConverter->convertJournalToMSG :: " + MessageClass.ErrMsg_UnableToCreateEmlFile + "Eml File Path: " + ObjParams.TempStorageFolderPath.TrimEnd('\\') + "\\" + MessageClass.TempEmlFolderName + "\\" + ObjParams.DestinationFileNameWithoutExtension + ".eml");
                    return isSavedAsMsg;
                }


                // Check for Embededd Attachments and Convert to MSG file
                isSavedAsMsg = objMethods.CheckEmbededAttachment((strTempEmlFilePath), ObjParams.TempStorageFolderPath, strEmbededAttachmentFolder, m_diskFullInfo);

                // SavedFilePath, FileNameChanged and OriginalFilePath are set only on this branch;
                // when CheckEmbededAttachment already succeeded they keep their null or false
                // values.
                if (!isSavedAsMsg)
                {
                    isSavedAsMsg = objMethods.ConvertMailToMSG(ObjParams, out SavedFilePath, strTempEmlFilePath, m_diskFullInfo, out FileNameChanged,out OriginalFilePath);
                }

                // Delete the temporary eml file
                objMethods.DeleteFile(strTempEmlFilePath);
            }
            catch (IOException ioe)
            {
                // A full disk is recognised by the exception's message text; subscribers are
                // notified before the error is logged.
                if (ioe.Message.Contains("There is not enough space on the disk."))
                {
                    objMethods_eDriveFullInfo();
                }
                MessageClass.ObjLogger.Error("JournalToMSGConverter->convertJournalToMSG :: ", ioe);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ioe.StackTrace);
                
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("JournalToMSGConverter->convertJournalToMSG :: ", Ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + Ex.StackTrace);
               
            }
            finally
            {
                ObjParams = null;
                strHtmlFormat = null;
                strEmlFolderPath = null;
                strTempEmlFilePath = null;
                strEmbededAttachmentFolder = null;
            }

            return isSavedAsMsg;
        }

        /// <summary>
        /// Builds the page from the header (linking the CSS file), the subject as a centred
        /// heading, the property table and the footer, then appends a br tag to every line, so
        /// "a\nb" becomes "a&lt;br&gt;b&lt;br&gt;". Returns null on any exception.
        /// </summary>
        private string GetPropertiesInHtmlFormat(JournalItem objJournalItem,string CSSFilePath)
        {
            StringBuilder strHTMLBody = new StringBuilder();
            StringReader strreader = null;
            StringWriter strwriter = null;
            try
            {
                objMethods.AddHtmlHeaderDetails(CSSFilePath,ref strHTMLBody);
                strHTMLBody.Append("<h1 align=center>" + objJournalItem.Subject + "</h1>");
                strHTMLBody.Append("<table border=1 align=center>");
                // A null or empty table yields an empty property table, not an error.
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, PropertyDetails> PropPair in m_dictPropertyDetails)
                    {
                        if (PropPair.Value.ShowInMSG)
                        {
                            AppendPropertyNameAndValueInHtmlFormat(objJournalItem, PropPair.Value, ref strHTMLBody);
                        }
                    }
                }
                objMethods.AddHtmlFooterDetails(ref strHTMLBody);

                //Add"<BR>" after each line in html body
                strreader = new StringReader(strHTMLBody.ToString());
                strwriter = new StringWriter();
                // ReadLine strips the line breaks, so the result is one run of text with a br tag
                // wherever a line ended.
                while (strreader.Peek() > -1)
                {
                    string line = strreader.ReadLine();
                    strwriter.Write(line + "<br>");
                }

                //Convert string to html  
                string strHtmlMessage = strwriter.GetStringBuilder().ToString();
                return strHtmlMessage;
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("JournalToMSGConverter->GetPropertiesInHtmlFormat :: ", Ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + Ex.StackTrace);
            }
            finally
            {
                strHTMLBody = null;
                objJournalItem = null;
                if (strreader != null)
                {
                    strreader.Close();
                    strreader = null;
                }
                if (strwriter != null)
                {
                    strwriter.Close();
                    strwriter = null;
                }
            }
            // Reached only after the catch block has logged an exception.
            return null;
        }

        /// <summary>
        /// Appends one property row to sb. The flag blnRetVal means the switch left a value in
        /// strPropertyValue for the shared append after it; the custom-property and default cases
        /// write their own rows instead.
        /// </summary>
        private void AppendPropertyNameAndValueInHtmlFormat(JournalItem objJournalItem, PropertyDetails objPropDetails, ref StringBuilder sb)
        {
            string strPropertyValue = null;
            bool blnRetVal = false;
            object ob = null;
            try
            {
                // Matching is case-insensitive because the name is lower-cased; a null Name
                // throws, is logged below, and the row is skipped.
                switch (objPropDetails.Name.ToLower())
                {
                    case "attachments":
                        blnRetVal = true;
                        strPropertyValue = objMethods.GetAttachmentNames(((GenericMessageItem)objJournalItem).Attachments);
                        break;
                    case "importance":
                        blnRetVal = true;
                        strPropertyValue = objMethods.GetImportanceString(objJournalItem.Importance);
                        break;
                    case "priority":
                        blnRetVal = true;
                        strPropertyValue = objJournalItem.Priority.ToString();
                        break;
                    case "bodyformat":
                        blnRetVal = true;
                        strPropertyValue = objJournalItem.BodyFormat.ToString();
                        break;
                    case "logflags":
                        blnRetVal = true;
                        strPropertyValue = objJournalItem.LogFlags.ToString();
                        break;
                    case "taskmode":
                        blnRetVal = true;
                        strPropertyValue = objJournalItem.TaskMode.ToString();
                        break;
                    // Custom properties can add several rows at once, so they bypass the single
                    // append after the switch.
                    case "m_objcustompropertieshash":
                        blnRetVal = false;
                        objMethods.AppendCustomProperties(((GenericMessageItem)(objJournalItem)).m_objCustomPropertiesHash,
                                                    ref sb);
                        break;
                    // First tries an RTF-to-HTML conversion, and falls back to plain text
                    // extracted from the RTF when that result is null or empty.
                    case "rtfbody":
                        blnRetVal = true;
                        strPropertyValue = objMethods.ConvertRtfToHtml(objJournalItem.RTFBody);
                        if (!string.IsNullOrEmpty(strPropertyValue))
                            break;
                        strPropertyValue = objMethods.GetPlainTextFromRtfScript(objJournalItem.RTFBody);
                        break;
                    // Shows the raw RTF text itself, not a converted form.
                    case "rtfscript":
                        blnRetVal = true;
                        strPropertyValue = objJournalItem.RTFBody;
                        break;
                    // Other names are read by field name; unlike the named cases above, a null
                    // value adds no row at all.
                    default:
                        blnRetVal = false;
                        ob = objMethods.GetFieldValue(objJournalItem, objPropDetails.Name);
                        if (ob != null)
                        {
                            objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, ob, ref sb);
                        }
                        break;
                }
                if (blnRetVal)
                {
                    objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, strPropertyValue, ref sb);
                }
            }
            catch (Exception Ex)
            {
                // Only logs, so one failing property does not stop the rows that follow it.
                MessageClass.ObjLogger.Error("JournalToMSGConverter->AppendPropertyNameAndValueInHtmlFormat :: ", Ex);
            }
            finally
            {
                objJournalItem = null;
                objPropDetails = null;
            }
        }
        
    }
}

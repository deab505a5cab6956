/*
 * Turns an Outlook task item into an MSG file by rendering its properties, recurrence included, as
 * an HTML page, putting that page and the task's attachments into a temporary EML file, and having
 * the shared Methods helper convert the EML. The constructor reads the list of task properties to
 * show from an XML file. SaveTask records the disk-full flag and calls convertTaskToMSG. That
 * method validates the input, cleans the file name and renders the HTML through
 * GetPropertiesInHtmlFormat, which calls AppendPropertyNameAndValueInHtmlFormat for each shown
 * property. It then writes, converts and deletes the EML. Drive-full notices go out through
 * eDriveFullInfo, and failures are logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Collections;
using System.IO;
using log4net;
using System.Diagnostics;


using MailBee.SmtpMail;



using TORTEZA;
using TORTEZA.Writer;
using TORTEZA.SysMessagingItems;



namespace MSGWriter
{
    //This class is responsible for writing outlook Task item to MSG format
    class TaskToMSGConverter
    {
        #region DeclareEventsToExportDriveFullInfo
        /// <summary>
        /// Signature of the drive-full notification; it has no arguments, so a subscriber only
        /// learns that space ran out.
        /// </summary>
        public delegate void ExportDriveFullInfo();
        /// <summary>
        /// Raised through objMethods_eDriveFullInfo when the helper reports a full drive, and when
        /// convertTaskToMSG catches an IOException whose message says the disk has no space left.
        /// </summary>
        public event ExportDriveFullInfo eDriveFullInfo;
        #endregion

        #region DeclareObjectsInInternalCall
        /// <summary>
        /// Set from p_DiskFullInfo on each SaveTask call and handed to CheckEmbededAttachment and
        /// ConvertMailToMSG, so it reflects the latest call.
        /// </summary>
        bool m_DiskFullInfo;
        #endregion

        #region Declare Common Used Object's
        /// <summary>
        /// Helper used by every method here for validation, file handling and HTML building; it is
        /// created in the constructor.
        /// </summary>
        Methods objMethods = null;
        /// <summary>
        /// Task properties loaded from TaskProperties.xml. Enumeration order sets the row order,
        /// entries with ShowInMSG false are skipped, and the recurrence helper also receives this
        /// dictionary.
        /// </summary>
        Dictionary<string, PropertyDetails> m_dictPropertyDetails = null;
        #endregion

        #region Constructor
        public TaskToMSGConverter()
        {
            try
            {
                // Applies log4net configuration before any logging takes place.
                log4net.Config.XmlConfigurator.Configure();

                objMethods = new Methods();
                // Drive-full notices from the helper are relayed to this class's subscribers
                // through objMethods_eDriveFullInfo.
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);

                //Getting ProertyDetails from TaskProperties.xml file
                m_dictPropertyDetails = new Dictionary<string, PropertyDetails>();
                // The XML file sits in an XML folder under the application path; the helper's
                // result replaces the empty dictionary made on the line above.
                m_dictPropertyDetails = objMethods.GetPropertyDetailsFromXMLFile(Path.Combine(objMethods.getApplicationPath(), "XML", MessageClass.TaskPropertiesXmlFileName));
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so the property dictionary can stay empty or
                // null, and the task HTML then carries no property rows.
                MessageClass.ObjLogger.Error("TaskToMSGConverter->TaskToMSGConverter :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Event to get the Drive info if diskfull logic detects that the Drive is out of space
        /// </summary>
        private void objMethods_eDriveFullInfo()
        {
            try
            {
                // Raising is skipped when nobody is subscribed; a subscriber's exception is logged
                // here instead of reaching the helper.
                if (eDriveFullInfo != null)
                    eDriveFullInfo();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("TaskToMSGConverter->objMethods_eDriveFullInfo :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
        }

        #endregion

        #region SaveTask

        /// <summary>
        /// Returns true only if convertTaskToMSG produced a file; exceptions are logged and give
        /// false. The out values are assigned up front so they have values even when conversion
        /// throws.
        /// </summary>
        internal bool SaveTask(CreateParams ObjParams, out string SavedFilePath, bool p_DiskFullInfo, out bool FileNameChanged, out string OriginalFilePath)
        {
            bool result = false;
            // convertTaskToMSG reads this flag from the field rather than from a parameter.
            m_DiskFullInfo = p_DiskFullInfo;
            SavedFilePath = null;
            FileNameChanged = false;
            OriginalFilePath = null;
            try
            {
                result = convertTaskToMSG(ObjParams, out SavedFilePath, out FileNameChanged, out OriginalFilePath);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("TaskToMSGConverter->SaveTask :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                // Only the local copy of the reference is cleared; the caller still holds its
                // CreateParams.
                ObjParams = null;
            }
            return result;
        }
        #endregion

        #region convertTaskToMSG

        /// <param name="ObjParams"></param>
        /// <returns></returns>
        private bool convertTaskToMSG(CreateParams ObjParams, out string SavedFilePath, out bool FileNameChanged, out string OriginalFilePath)
        {
            //Getting Destination folderpath
            bool validate = false;
            string strHtmlBody = null;
            string TempEmlFolderName = null;
            bool CreateFolderPathFlag = false;
            string TempEmlFilePath = null;
            bool TempEmlFileCreationFlag = false;
            string EMLSavedFolderPath = null;
            bool FileCreatedFlag = false;

            // Every early return below leaves SavedFilePath and OriginalFilePath null and
            // FileNameChanged false because of these resets.
            FileNameChanged = false;
            OriginalFilePath = null;
            SavedFilePath = null;
            try
            {
                //Validating the parameters that are passed
                //validate false means, some of the parameters that are passed are invalid
                validate = objMethods.ValidateParameters(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension, ObjParams.objGenericMsgItem, ObjParams.TempStorageFolderPath);

                //If some of the parameters that are passed are invalid, return from the function
                if (!validate)
                {
                    // Bad destination folder, file name, item or temp folder stops here, before
                    // any file is made.
                    return false;
                }

                //Removing fllowing charactor which are not allowed in a valid file name:
                // \ / : * ? " < > | and other not allowed charactors also.
                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);


                // The cast expects a TaskItem; another item type raises InvalidCastException,
                // which the general catch logs before false is returned.
                strHtmlBody = GetPropertiesInHtmlFormat((TaskItem)ObjParams.objGenericMsgItem, ObjParams.CssStyleSheetFilePath);

                // GetPropertiesInHtmlFormat logs its own exceptions and returns null, so a null or
                // empty result means rendering failed.
                if (String.IsNullOrEmpty(strHtmlBody))
                {
                    MessageClass.ObjLogger.Error("TaskToMSGConverter->convertTaskToMSG :: " + MessageClass.ErrMsg_HtmlFormat_Is_Null);
                    return false;
                }

                // Obtains the temporary EML folder name under TempStorageFolderPath;
                // CreateFolderPathFlag tells whether the folder could be made.
                TempEmlFolderName = objMethods.CreateFolderForTempStoringEmlFiles(ObjParams.TempStorageFolderPath, out CreateFolderPathFlag);

                if (CreateFolderPathFlag == false)
                {
                    // Trailing backslashes are trimmed before the folder name is added, so
                    // "D:\Work\" and "D:\Work" yield the same logged path.
                    MessageClass.ObjLogger.Error("TaskToMSGConverter->convertTaskToMSG :: " + MessageClass.ErrMsg_UnableToCreateEmlFolder + "Eml Folder Path: '" + ObjParams.TempStorageFolderPath.TrimEnd('\\') + "\\" + MessageClass.TempEmlFolderName + "'");
                    return false;
                }

                // The EML gets the HTML body and the task's attachments, and takes its name from
                // the cleaned destination file name.
                try
                {
                    TempEmlFilePath = objMethods.CreateTemporaryEmlFileWithHtmlBody(strHtmlBody, ((GenericMessageItem)(TaskItem)ObjParams.objGenericMsgItem).Attachments, ObjParams.TempStorageFolderPath, TempEmlFolderName, ObjParams.DestinationFileNameWithoutExtension, out TempEmlFileCreationFlag);
                }
                catch
                {
                    // When the first attempt threw without setting the flag, a single retry runs
                    // with the extra false argument; if the retry throws as well, the outer
                    // catches handle it.
                    if (!TempEmlFileCreationFlag)
                    {
                        TempEmlFilePath = objMethods.CreateTemporaryEmlFileWithHtmlBody(strHtmlBody, ((GenericMessageItem)(TaskItem)ObjParams.objGenericMsgItem).Attachments, ObjParams.TempStorageFolderPath, TempEmlFolderName, ObjParams.DestinationFileNameWithoutExtension, out TempEmlFileCreationFlag, false);
                    }
                }

                // Evaluated after both attempts, so success from either one lets the conversion
                // continue.
                if (TempEmlFileCreationFlag == false)
                {
                    MessageClass.ObjLogger.Error("TaskToMSGConverter->convertTaskToMSG :: " + MessageClass.ErrMsg_UnableToCreateEmlFile + "Eml File Path: " + ObjParams.TempStorageFolderPath.TrimEnd('\\') + "\\" + MessageClass.TempEmlFolderName + "\\" + ObjParams.DestinationFileNameWithoutExtension + ".eml");
                    return false;
                }

                // When this returns true the result counts as done and ConvertMailToMSG is not
                // called, so SavedFilePath remains null and FileNameChanged false.
                FileCreatedFlag = objMethods.CheckEmbededAttachment(TempEmlFilePath, ObjParams.TempStorageFolderPath, EMLSavedFolderPath, m_DiskFullInfo);

                if (!FileCreatedFlag)
                {
                    // Converts the EML to MSG, filling SavedFilePath and reporting any change of
                    // file name through FileNameChanged and OriginalFilePath.
                    FileCreatedFlag = objMethods.ConvertMailToMSG(ObjParams, out SavedFilePath, TempEmlFilePath, m_DiskFullInfo, out FileNameChanged, out OriginalFilePath);
                }

                // The temporary EML is deleted whatever the MSG step returned.
                objMethods.DeleteFile(TempEmlFilePath);
            }
            catch (IOException ex)
            {
                // Only this exact message text counts as disk-full; other IOExceptions are logged
                // without raising the event.
                if (ex.Message.Contains("There is not enough space on the disk."))
                {
                    // Uses the same handler as the helper's notice to raise eDriveFullInfo.
                    objMethods_eDriveFullInfo();
                }
                MessageClass.ObjLogger.Error("TaskToMSGConverter->convertTaskToMSG :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("TaskToMSGConverter->convertTaskToMSG :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);

            }
            finally
            {
                // Executes on every exit, early returns included; nulling these locals and the
                // parameter copy leaves the caller's objects as they were.
                ObjParams = null;

                strHtmlBody = null;
                TempEmlFolderName = null;
                TempEmlFilePath = null;
                EMLSavedFolderPath = null;
            }
            // If an exception occurs after FileCreatedFlag was set true, for example while
            // deleting the EML, true is still returned.
            return FileCreatedFlag;
        }

        #endregion

        #region GetPropertiesInHtmlFormat
        /// <summary>
        /// Assembles the task HTML in this order: stylesheet header, subject heading, table start,
        /// a row per shown property and footer. Every text line is then suffixed with "&lt;br&gt;".
        /// Returns null if anything throws.
        /// </summary>
        private string GetPropertiesInHtmlFormat(TaskItem objTaskItem, string CSSFilePath)
        {
            StringBuilder sb = new StringBuilder();
            StringReader sReader = null;
            StringWriter swriter = null;
            try
            {
                //Adding Header details
                objMethods.AddHtmlHeaderDetails(CSSFilePath, ref sb);

                //Appending Subject
                sb.Append("<h1 align=center>" + objTaskItem.Subject + "</h1>");

                //Table will start here
                sb.Append("<table border=1 align=center>");

                //If the match founds in ProperyDetails.xml appending Task properties alone
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    // Row order follows the dictionary's enumeration order.
                    foreach (KeyValuePair<string, PropertyDetails> pair in m_dictPropertyDetails)
                    {
                        // Properties with ShowInMSG false in the XML are left out.
                        if (pair.Value.ShowInMSG)
                        {
                            AppendPropertyNameAndValueInHtmlFormat(objTaskItem, pair.Value, ref sb);
                        }
                    }
                }

                //Adding Footer details
                objMethods.AddHtmlFooterDetails(ref sb);
                // Linebreaks have to be in HTML format otherwise multiple lines
                // will be displayed on same line
                sReader = new StringReader(sb.ToString());
                swriter = new StringWriter();
                // The loop ends when Peek returns -1 at the end of the text. ReadLine drops each
                // \r, \n or \r\n break, so "x\ny" turns into "x<br>y<br>", with a trailing "<br>"
                // after the last line.
                while (sReader.Peek() > -1)
                {
                    string strLineInput = sReader.ReadLine();
                    swriter.Write(strLineInput + "<br>");
                }
                // The converted body is read from the StringWriter's builder.
                string strHtmlBody = swriter.GetStringBuilder().ToString();

                return strHtmlBody;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("TaskToMSGConverter->GetPropertiesInHtmlFormat :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                sb = null;
                objTaskItem = null;
                // The reader and writer are closed on both the success and the failure path.
                if (sReader != null)
                {
                    sReader.Close();
                    sReader = null;
                }
                if (swriter != null)
                {
                    swriter.Close();
                    swriter = null;
                }
            }
            // Only reached after the catch has logged an error, so null reports failure to
            // convertTaskToMSG.
            return null;
        }

        #endregion

        #region AppendPropertyNameAndValueInHtmlFormat

        /// <summary>
        /// Adds the HTML for one task property, chosen by its lowercased name; an exception is
        /// logged and drops only this property, so the remaining properties are still written.
        /// </summary>
        private void AppendPropertyNameAndValueInHtmlFormat(TaskItem objTaskItem, PropertyDetails objPropDetails, ref StringBuilder sb)
        {
            string fieldValue = null;
            bool IsValueSet = false;
            object obj = null;
            try
            {
                // ToLower lets the XML use any letter case, so "ActualWork" matches "actualwork".
                switch (objPropDetails.Name.ToLower())
                {
                    // Work, body format, delegation, flag, ownership, priority, sensitivity,
                    // history, mode and state values are all shown as their ToString text.
                    case "actualwork":
                        IsValueSet = true;
                        fieldValue = objTaskItem.ActualWork.ToString();
                        break;
                    case "bodyformat":
                        IsValueSet = true;
                        fieldValue = objTaskItem.BodyFormat.ToString();
                        break;
                    case "delegationstate":
                        IsValueSet = true;
                        fieldValue = objTaskItem.DelegationState.ToString();
                        break;
                    case "flagicon":
                        IsValueSet = true;
                        fieldValue = objTaskItem.FlagIcon.ToString();
                        break;
                    case "flags":
                        IsValueSet = true;
                        fieldValue = objTaskItem.Flags.ToString();
                        break;
                    case "flagstatus":
                        IsValueSet = true;
                        fieldValue = objTaskItem.FlagStatus.ToString();
                        break;
                    case "objectrecurrence":
                        IsValueSet = false;
                        // Recurrence rows are written by the helper straight into sb, using the
                        // property dictionary as well; IsValueSet stays false so no extra row
                        // follows.
                        objMethods.AppendRecurrenceProperties(objTaskItem.ObjectRecurrence, ref sb, m_dictPropertyDetails);
                        break;
                    case "ownership":
                        IsValueSet = true;
                        fieldValue = objTaskItem.Ownership.ToString();
                        break;
                    case "priority":
                        IsValueSet = true;
                        fieldValue = objTaskItem.Priority.ToString();
                        break;
                    case "sensitivity":
                        IsValueSet = true;
                        fieldValue = objTaskItem.Sensitivity.ToString();
                        break;
                    case "taskhistory":
                        IsValueSet = true;
                        fieldValue = objTaskItem.TaskHistory.ToString();
                        break;
                    case "taskmode":
                        IsValueSet = true;
                        fieldValue = objTaskItem.TaskMode.ToString();
                        break;
                    case "taskstate":
                        IsValueSet = true;
                        fieldValue = objTaskItem.TaskState.ToString();
                        break;
                    case "attachments":
                        IsValueSet = true;
                        // The attachment names from GetAttachmentNames form one value.
                        fieldValue = objMethods.GetAttachmentNames(((GenericMessageItem)objTaskItem).Attachments);
                        break;
                    case "importance":
                        IsValueSet = true;
                        // Importance and IPM class are shown as the strings the helper maps them
                        // to.
                        fieldValue = objMethods.GetImportanceString(objTaskItem.Importance);
                        break;
                    case "ipmclass":
                        IsValueSet = true;
                        fieldValue = objMethods.GetIPMClassString(((GenericMessageItem)objTaskItem).IPMClass);
                        break;
                    case "m_objcustompropertieshash":
                        IsValueSet = false;
                        // Custom properties are added directly to sb by the helper, so the shared
                        // append below is skipped.
                        objMethods.AppendCustomProperties(((GenericMessageItem)objTaskItem).m_objCustomPropertiesHash, ref sb);
                        break;
                    case "rtfbody":
                        IsValueSet = true;
                        // The HTML form of the RTF body is tried first, with the plain text
                        // extracted from the same RTF as the fallback when the HTML comes back
                        // null or empty.
                        fieldValue = objMethods.ConvertRtfToHtml(objTaskItem.RTFBody);
                        if (String.IsNullOrEmpty(fieldValue))
                        {
                            fieldValue = objMethods.GetPlainTextFromRtfScript(objTaskItem.RTFBody);
                        }
                        break;
                    case "rtfscript":
                        IsValueSet = true;
                        // rtfscript exposes the raw RTF text unchanged.
                        fieldValue = objTaskItem.RTFBody;
                        break;
                    default:
                        IsValueSet = false;
                        // Names without their own case are fetched with GetFieldValue, and a null
                        // value writes nothing.
                        obj = objMethods.GetFieldValue(objTaskItem, objPropDetails.Name);
                        if (obj != null)
                        {
                            objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, obj, ref sb);
                        }
                        break;
                }
                // Only cases that built a string use this shared append; a null fieldValue is
                // still handed to it.
                if (IsValueSet)
                {
                    //Appending each PropertyName and its value in the StringBuilder
                    objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, fieldValue, ref sb);
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("TaskToMSGConverter->AppendPropertyNameAndValueInHtmlFormat :: ", ex);
            }
            finally
            {
                objTaskItem = null;
                objPropDetails = null;
            }
        }

        #endregion   
    }
}

/*
 * Turns a sticky-note item into an MSG file by rendering its properties as an HTML page, wrapping
 * that page and the item's attachments in a temporary EML file, and handing the EML to the shared
 * Methods helper for conversion. The constructor loads the list of properties to show from an XML
 * file. SaveStickyNotes stores the disk-full flag and calls convertStickyNoteToMSG. That method
 * validates the input, cleans the file name and builds the HTML through GetPropertiesInHtmlFormat,
 * which calls AppendPropertyNameAndValueInHtmlFormat once per shown property. It then creates the
 * EML, converts it and deletes it. Drive-full notices are passed on through eDriveFullInfo, and
 * errors are logged and turned into a false result.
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
    //This class is responsible for writing a Sticky Note item to MSG(outlook supported) format or  multiple files also.
    
    class StickyNoteToMSGConverter
    {
        #region DeclareEventsToExportDriveFullInfo
        /// <summary>
        /// Signature of the drive-full notification; it carries no arguments, so subscribers learn
        /// only that the drive ran out of space.
        /// </summary>
        public delegate void ExportDriveFullInfo();
        /// <summary>
        /// Raised through objMethods_eDriveFullInfo, both when the Methods helper reports a full
        /// drive and when convertStickyNoteToMSG catches an IOException whose message reports no
        /// space on the disk.
        /// </summary>
        public event ExportDriveFullInfo eDriveFullInfo;
        #endregion

        #region DeclareObjectsInInternalCall
        /// <summary>
        /// Copied from p_DiskFullInfo at each SaveStickyNotes call and passed on to
        /// CheckEmbededAttachment and ConvertMailToMSG, so it holds the value of the most recent
        /// call.
        /// </summary>
        bool m_DiskFullInfo;
        #endregion

        #region Declare Common Used Object's
        /// <summary>
        /// Shared helper for validation, file and HTML work; it is created once in the constructor
        /// and used by every method below.
        /// </summary>
        Methods objMethods = null;
        /// <summary>
        /// Properties read from the sticky note XML file; its enumeration order sets the order of
        /// rows in the HTML table, and entries with ShowInMSG false are skipped.
        /// </summary>
        Dictionary<string, PropertyDetails> m_dictPropertyDetails = null;
        #endregion

        #region Constructor
        public StickyNoteToMSGConverter()
        {
            try
            {
                // Loads log4net settings from the application configuration before anything is
                // logged.
                log4net.Config.XmlConfigurator.Configure();

                objMethods = new Methods();
                // Subscribing here lets the helper's drive-full notices reach this class's own
                // subscribers through objMethods_eDriveFullInfo.
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);

                //Getting ProertyDetails from the sticky note properties xml file
                m_dictPropertyDetails = new Dictionary<string, PropertyDetails>();
                // The file is looked up in an XML folder under the application path; the empty
                // dictionary created just above is replaced by whatever the helper returns.
                m_dictPropertyDetails = objMethods.GetPropertyDetailsFromXMLFile(Path.Combine(objMethods.getApplicationPath(), "XML", MessageClass.StickyNotePropertiesXmlFileName));
            }
            catch (Exception ex)
            {
                // Construction errors are only logged, so the property dictionary may stay empty
                // or null; GetPropertiesInHtmlFormat then writes no property rows.
                MessageClass.ObjLogger.Error("StickyNoteToMSGConverter->StickyNoteToMSGConverter :: ", ex);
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
            // The null check skips raising when no handler is attached, and handler exceptions are
            // logged here instead of reaching the helper.
            try
            {
                if (eDriveFullInfo != null)
                    eDriveFullInfo();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("StickyNoteToMSGConverter->objMethods_eDriveFullInfo :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
        }

        #endregion

        #region SaveStickyNotes

        /// <summary>
        /// Returns true only when convertStickyNoteToMSG reports a produced file; any exception is
        /// logged and becomes false. The out values are set before the try so they are defined even
        /// when conversion throws.
        /// </summary>
        internal bool SaveStickyNotes(CreateParams ObjParams, out string SavedFilePath, bool p_DiskFullInfo, out bool FileNameChanged, out string OriginalFilePath)
        {
            bool result = false;
            // Kept in a field rather than passed down, so convertStickyNoteToMSG reads it from
            // m_DiskFullInfo.
            m_DiskFullInfo = p_DiskFullInfo;
            SavedFilePath = null;
            FileNameChanged = false;
            OriginalFilePath = null;
            try
            {
                result = convertStickyNoteToMSG(ObjParams, out SavedFilePath, out FileNameChanged, out OriginalFilePath);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("StickyNoteToMSGConverter->SaveStickyNotes :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                // Clears only the local parameter copy; the caller's CreateParams object is
                // unaffected.
                ObjParams = null;
            }
            return result;
        }
        #endregion

        #region convertStickyNoteToMSG


        /// <param name="ObjParams"></param>
        /// <returns></returns>
        private bool convertStickyNoteToMSG(CreateParams ObjParams, out string SavedFilePath, out bool FileNameChanged, out string OriginalFilePath)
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

            // Resetting the out values means every early return below leaves SavedFilePath and
            // OriginalFilePath null and FileNameChanged false.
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
                    // An invalid destination folder, file name, item or temp folder ends the
                    // conversion before any file is created.
                    return false;
                }

                //Removing fllowing charactor which are not allowed in a valid file name:
                // \ / : * ? " < > | and other not allowed charactors also.
                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);


                // The cast expects the generic item to be a NoteItem; any other type throws
                // InvalidCastException, which the general catch logs before false is returned.
                strHtmlBody = GetPropertiesInHtmlFormat((NoteItem)ObjParams.objGenericMsgItem, ObjParams.CssStyleSheetFilePath);

                // GetPropertiesInHtmlFormat returns null after logging its own exceptions, so a
                // null or empty body means rendering failed.
                if (String.IsNullOrEmpty(strHtmlBody))
                {
                    MessageClass.ObjLogger.Error("StickyNoteToMSGConverter->convertStickyNoteToMSG :: " + MessageClass.ErrMsg_HtmlFormat_Is_Null);
                    return false;
                }

                // Gets the temporary EML folder name under TempStorageFolderPath, with
                // CreateFolderPathFlag reporting whether the folder could be made.
                TempEmlFolderName = objMethods.CreateFolderForTempStoringEmlFiles(ObjParams.TempStorageFolderPath, out CreateFolderPathFlag);

                if (CreateFolderPathFlag == false)
                {
                    // The logged path is rebuilt with trailing backslashes trimmed, so "C:\Temp\"
                    // and "C:\Temp" both give "C:\Temp\" followed by
                    // MessageClass.TempEmlFolderName.
                    MessageClass.ObjLogger.Error("StickyNoteToMSGConverter->convertStickyNoteToMSG :: " + MessageClass.ErrMsg_UnableToCreateEmlFolder + "Eml Folder Path: '" + ObjParams.TempStorageFolderPath.TrimEnd('\\') + "\\" + MessageClass.TempEmlFolderName + "'");
                    return false;
                }

                // The EML holds the HTML body and the item's attachments and is named after the
                // cleaned destination file name.
                try
                {
                    TempEmlFilePath = objMethods.CreateTemporaryEmlFileWithHtmlBody(strHtmlBody, ((GenericMessageItem)(NoteItem)ObjParams.objGenericMsgItem).Attachments, ObjParams.TempStorageFolderPath, TempEmlFolderName, ObjParams.DestinationFileNameWithoutExtension, out TempEmlFileCreationFlag);
                }
                catch 
                {
                    // If the first attempt threw before setting the creation flag, one retry is
                    // made with the extra false argument; an exception from that retry goes to the
                    // outer catches.
                    if (!TempEmlFileCreationFlag)
                    {
                        TempEmlFilePath = objMethods.CreateTemporaryEmlFileWithHtmlBody(strHtmlBody, ((GenericMessageItem)(NoteItem)ObjParams.objGenericMsgItem).Attachments, ObjParams.TempStorageFolderPath, TempEmlFolderName, ObjParams.DestinationFileNameWithoutExtension, out TempEmlFileCreationFlag, false);
                    }
                }

                // Checked after both attempts, so the EML counts as created if either call set the
                // flag.
                if (TempEmlFileCreationFlag == false)
                {
                    MessageClass.ObjLogger.Error("StickyNoteToMSGConverter->convertStickyNoteToMSG :: " + MessageClass.ErrMsg_UnableToCreateEmlFile + "Eml File Path: " + ObjParams.TempStorageFolderPath.TrimEnd('\\') + "\\" + MessageClass.TempEmlFolderName + "\\" + ObjParams.DestinationFileNameWithoutExtension + ".eml");
                    return false;
                }

                // A true result here is taken as the finished file, and ConvertMailToMSG is
                // skipped, leaving SavedFilePath null and FileNameChanged false.
                FileCreatedFlag = objMethods.CheckEmbededAttachment(TempEmlFilePath, ObjParams.TempStorageFolderPath, EMLSavedFolderPath, m_DiskFullInfo);

                if (!FileCreatedFlag)
                {
                    // Builds the MSG from the temporary EML and reports the saved path, plus any
                    // change of file name through FileNameChanged and OriginalFilePath.
                    FileCreatedFlag = objMethods.ConvertMailToMSG(ObjParams, out SavedFilePath, TempEmlFilePath, m_DiskFullInfo, out FileNameChanged, out OriginalFilePath);
                }

                // The temporary EML is removed whichever result the two calls above gave.
                objMethods.DeleteFile(TempEmlFilePath);
            }
            catch (IOException ex)
            {
                // Disk-full is recognised only by matching this exact message text; any other
                // IOException is just logged.
                if (ex.Message.Contains("There is not enough space on the disk."))
                {
                    // Raises eDriveFullInfo directly, through the same handler the helper's notice
                    // uses.
                    objMethods_eDriveFullInfo();
                }
                MessageClass.ObjLogger.Error("StickyNoteToMSGConverter->convertStickyNoteToMSG :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("StickyNoteToMSGConverter->convertStickyNoteToMSG :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);

            }
            finally
            {
                // Runs on every exit, including the early returns; clearing these locals and the
                // parameter copy does not touch the caller's objects.
                ObjParams = null;

                strHtmlBody = null;
                TempEmlFolderName = null;
                TempEmlFilePath = null;
                EMLSavedFolderPath = null;
            }
            // An exception thrown after FileCreatedFlag became true, for example in DeleteFile,
            // still leaves true as the result.
            return FileCreatedFlag;
        }

        #endregion

        #region GetPropertiesInHtmlFormat
        /// <summary>
        /// Builds the body in this order: header with the stylesheet, subject heading, table start,
        /// one row per shown property and footer. Each text line then gets "&lt;br&gt;" appended.
        /// Returns null when any step throws.
        /// </summary>
        private string GetPropertiesInHtmlFormat(NoteItem objNoteItem, string CSSFilePath)
        {
            StringBuilder sb = new StringBuilder();
            StringReader sReader = null;
            StringWriter swriter = null;
            try
            {
                //Adding Header details
                objMethods.AddHtmlHeaderDetails(CSSFilePath, ref sb);

                //Appending Subject
                sb.Append("<h1 align=center>" + objNoteItem.Subject + "</h1>");

                //Table will start here
                sb.Append("<table border=1 align=center>");

                //If the match founds in ProperyDetails.xml appending Task properties alone
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    // Rows follow the dictionary's enumeration order.
                    foreach (KeyValuePair<string, PropertyDetails> pair in m_dictPropertyDetails)
                    {
                        // Properties marked ShowInMSG false in the XML get no row.
                        if (pair.Value.ShowInMSG)
                        {
                            AppendPropertyNameAndValueInHtmlFormat(objNoteItem, pair.Value, ref sb);
                        }
                    }
                }

                //Adding Footer details
                objMethods.AddHtmlFooterDetails(ref sb);
                // Linebreaks have to be in HTML format otherwise multiple lines
                // will be displayed on same line
                sReader = new StringReader(sb.ToString());
                swriter = new StringWriter();
                // Peek returns -1 only at the end of the text. ReadLine splits on \r, \n or \r\n
                // and drops the break, so "a\r\nb" becomes "a<br>b<br>", with a "<br>" after the
                // last line too.
                while (sReader.Peek() > -1)
                {
                    string strLineInput = sReader.ReadLine();
                    swriter.Write(strLineInput + "<br>");
                }
                // The StringWriter's builder holds the converted body.
                string strHtmlBody = swriter.GetStringBuilder().ToString();

                return strHtmlBody;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("StickyNoteToMSGConverter->GetPropertiesInHtmlFormat :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                sb = null;
                objNoteItem = null;
                // The reader and writer are closed whether or not an exception occurred.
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
            // Reached only after the catch, so null tells convertStickyNoteToMSG that rendering
            // failed.
            return null;
        }

        #endregion

        #region AppendPropertyNameAndValueInHtmlFormat

        /// <summary>
        /// Writes the table row for one note property, chosen by its lowercased name; an exception
        /// is logged and skips only this property, so the caller's loop goes on with the rest.
        /// </summary>
        private void AppendPropertyNameAndValueInHtmlFormat(NoteItem objNoteItem, PropertyDetails objPropDetails, ref StringBuilder sb)
        {
            string fieldValue = null;
            bool IsValueSet = false;
            object obj = null;
            try
            {
                // ToLower makes the match case-insensitive, so "Top" and "TOP" both reach the
                // "top" case.
                switch (objPropDetails.Name.ToLower())
                {
                    // Position, task mode, priority and colour are shown as their ToString text.
                    case "top":
                        IsValueSet = true;
                        fieldValue = objNoteItem.Top.ToString();
                        break;
                    case "taskmode":
                        IsValueSet = true;
                        fieldValue = objNoteItem.TaskMode.ToString();
                        break;
                    case "priority":
                        IsValueSet = true;
                        fieldValue = objNoteItem.Priority.ToString();
                        break;
                    case "left":
                        IsValueSet = true;
                        fieldValue = objNoteItem.Left.ToString();
                        break;
                    case "color":
                        IsValueSet = true;
                        fieldValue = objNoteItem.Color.ToString();
                        break;
                    case "attachments":
                        IsValueSet = true;
                        // Attachments are listed through GetAttachmentNames as one string value.
                        fieldValue = objMethods.GetAttachmentNames(((GenericMessageItem)objNoteItem).Attachments);
                        break;
                    case "m_objcustompropertieshash":
                        IsValueSet = false;
                        // The helper writes custom properties straight into sb, so IsValueSet
                        // stays false and no second row is added.
                        objMethods.AppendCustomProperties(((GenericMessageItem)objNoteItem).m_objCustomPropertiesHash, ref sb);
                        break;
                    case "importance":
                        fieldValue = objMethods.GetImportanceString(objNoteItem.Importance);
                        IsValueSet = true;
                        break;
                    case "ipmclass":
                        fieldValue = objMethods.GetIPMClassString(((GenericMessageItem)objNoteItem).IPMClass);
                        IsValueSet = true;
                        break;
                    case "rtfbody":
                        IsValueSet = true;
                        // The RTF body is first converted to HTML; if that gives null or empty
                        // text, plain text from the same RTF is used instead.
                        fieldValue = objMethods.ConvertRtfToHtml(objNoteItem.RTFBody);
                        if (String.IsNullOrEmpty(fieldValue))
                        {
                            fieldValue = objMethods.GetPlainTextFromRtfScript(objNoteItem.RTFBody);
                        }
                        break;
                    case "rtfscript":
                        IsValueSet = true;
                        // rtfscript shows the raw RTF text itself, without conversion.
                        fieldValue = objNoteItem.RTFBody;
                        break;
                    case "recipients":
                        // Recipients add no row for a sticky note; IsValueSet keeps its initial
                        // false.
                        break;
                    default:
                        IsValueSet = false;
                        // Any other name is read through GetFieldValue and written only when the
                        // value is non-null, so missing values add no row.
                        obj = objMethods.GetFieldValue(objNoteItem, objPropDetails.Name);
                        if (obj != null)
                        {
                            objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, obj, ref sb);
                        }
                        break;
                }
                // Only cases that computed a string reach this shared append; a null fieldValue is
                // still passed on.
                if (IsValueSet)
                {
                    //Appending each PropertyName and its value in the StringBuilder
                    objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, fieldValue, ref sb);
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("StickyNoteToMSGConverter->AppendPropertyNameAndValueInHtmlFormat :: ", ex);
            }
            finally
            {
                objNoteItem = null;
                objPropDetails = null;
            }
        }

        #endregion   
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using MimeKit;
using MailBee.Outlook;
using Itenso.Rtf;
using Itenso.Rtf.Converter.Html;
using Itenso.Rtf.Converter.Text;
using Itenso.Rtf.Support;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;

namespace MSGWriter
{
    /// <summary>
    /// What the MSG converters share: file and folder names, the temporary EML of an item, EML to MSG through MailBee,
    /// RTF to HTML through Itenso, and the HTML table of an item's properties.
    /// </summary>
    class Methods
    {
        #region Events
        public delegate void ExportDriveFullInfo();
        /// <summary>
        /// Raised from ConvertEmlToMSG when a write fails on a full disk.
        /// </summary>
        public event ExportDriveFullInfo eDriveFullInfo;
        #endregion

        #region Variables
        /// <summary>Set when the last file was moved to the short folder because its path was too long.</summary>
        public static bool m_pathChanged = false;

        /// <summary>The longest full path Windows takes, and the longest file name (in bytes) Linux takes.</summary>
        private const int MAX_PATH = 260;
        private const int MAX_NAME_BYTES = 255;

        /// <summary>The characters Windows does not take in a file name; they are kept out on every system.</summary>
        private static readonly char[] m_arrInvalidFileNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
        #endregion

        #region Folders and files

        internal string getApplicationPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        internal string RemoveInvalidCharsFromFileName(string p_strFileName)
        {
            if (string.IsNullOrEmpty(p_strFileName))
            {
                return p_strFileName;
            }
            StringBuilder sbName = new StringBuilder(p_strFileName.Length);
            foreach (char c in p_strFileName)
            {
                // Control characters below 32, the Windows set and this platform's own set all
                // become '_', so "a:b?" gives "a_b_".
                sbName.Append(c < 32 || Array.IndexOf(m_arrInvalidFileNameChars, c) >= 0 || Array.IndexOf(Path.GetInvalidFileNameChars(), c) >= 0 ? '_' : c);
            }
            // Trimming means a name of only spaces comes back empty.
            return sbName.ToString().Trim();
        }

        /// <summary>Creates the folder p_strFolderName below p_strParentPath, if it is not there yet, and returns its path.</summary>
        internal string CreateFolder(string p_strParentPath, string p_strFolderName, out bool p_blnCreated)
        {
            string strFolderPath = Path.Combine(p_strParentPath, p_strFolderName);
            if (!Directory.Exists(strFolderPath))
            {
                Directory.CreateDirectory(strFolderPath);
            }
            // True also when the folder was there already. Unlike
            // CreateFolderForTempStoringEmlFiles, errors here are not caught.
            p_blnCreated = Directory.Exists(strFolderPath);
            return strFolderPath;
        }

        internal bool ValidateParameters(string p_strDestinationFolderPath, string p_strFileNameWithoutExtension, GenericMessageItem p_objItem, string p_strTempStorageFolderPath = "")
        {
            // The temp folder may be empty, its default, but not null.
            if (string.IsNullOrEmpty(p_strDestinationFolderPath) || string.IsNullOrEmpty(p_strFileNameWithoutExtension) || p_objItem == null || p_strTempStorageFolderPath == null)
            {
                MessageClass.ObjLogger.Error("Methods->ValidateParameters :: " + MessageClass.ErrMsg_Invalid_Parameters);
                return false;
            }
            return true;
        }

        internal string CreateFolderForTempStoringEmlFiles(string p_strTempStorageFolderPath, out bool p_blnCreated)
        {
            string strEmlFolderPath = null;
            p_blnCreated = false;
            try
            {
                strEmlFolderPath = Path.Combine(p_strTempStorageFolderPath, MessageClass.TempEmlFolderName);
                if (!Directory.Exists(strEmlFolderPath))
                {
                    Directory.CreateDirectory(strEmlFolderPath);
                }
                p_blnCreated = Directory.Exists(strEmlFolderPath);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->CreateFolderForTempStoringEmlFiles :: ", ex);
            }
            // The path is returned even when creation failed, so callers must check p_blnCreated.
            // It is null only when Path.Combine threw.
            return strEmlFolderPath;
        }

        internal void DeleteFile(string p_strFilePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(p_strFilePath) && File.Exists(p_strFilePath))
                {
                    File.Delete(p_strFilePath);
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->DeleteFile :: ", ex);
            }
        }

        /// <summary>True when the path is longer than Windows takes, or one of its names longer than Linux takes.</summary>
        internal bool IsLongFilePath(string p_strFilePath)
        {
            if (string.IsNullOrEmpty(p_strFilePath))
            {
                return false;
            }
            // 260 itself counts as too long, since a Windows path must fit in 259 characters.
            if (p_strFilePath.Length >= MAX_PATH)
            {
                return true;
            }
            foreach (string strName in p_strFilePath.Split(Path.DirectorySeparatorChar))
            {
                // Bytes are counted, not characters: 100 three-byte characters are 300 bytes, over
                // 255.
                if (Encoding.UTF8.GetByteCount(strName) > MAX_NAME_BYTES)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When the file's path is too long (or p_blnForce is set), moves the file into the short folder and shortens its name,
        /// so that the path fits.
        /// </summary>
        internal string GetShortFilePathIfExceedsLongPath(string p_strShortFolderPath, string p_strFilePath, bool p_blnForce, out bool p_blnFileNameChanged)
        {
            p_blnFileNameChanged = false;
            try
            {
                // p_blnForce moves even a short path. Without a short folder, nothing is moved.
                if ((!p_blnForce && !IsLongFilePath(p_strFilePath)) || string.IsNullOrEmpty(p_strShortFolderPath))
                {
                    return p_strFilePath;
                }
                string strExtension = Path.GetExtension(p_strFilePath);
                string strName = Path.GetFileNameWithoutExtension(p_strFilePath);
                // The cap keeps the new path under MAX_PATH: 1 for the length limit below 260, 1
                // for the separator Path.Combine adds, then the extension, and never more than 64
                // characters. For a 40-character folder and ".msg": 260 - 1 - 40 - 1 - 4 = 214,
                // capped to 64. For a 220-character folder: 260 - 1 - 220 - 1 - 4 = 34.
                int iMaxLength = Math.Min(MAX_PATH - 1 - p_strShortFolderPath.Length - 1 - strExtension.Length, 64);
                // No name fits beside this folder, so the file keeps its long path and
                // p_blnFileNameChanged stays false.
                if (iMaxLength < 1)
                {
                    return p_strFilePath;
                }
                if (strName.Length > iMaxLength)
                {
                    strName = strName.Substring(0, iMaxLength);
                }
                // Names are limited in UTF-8 bytes, not characters, so characters are dropped one
                // at a time until the name and extension fit in 255 bytes. At least one character
                // is always kept.
                while (strName.Length > 1 && Encoding.UTF8.GetByteCount(strName + strExtension) > MAX_NAME_BYTES)
                {
                    strName = strName.Substring(0, strName.Length - 1);
                }
                if (!Directory.Exists(p_strShortFolderPath))
                {
                    Directory.CreateDirectory(p_strShortFolderPath);
                }
                p_blnFileNameChanged = true;
                // The field is static, so it is shared by every instance. This class only ever
                // sets it to true.
                m_pathChanged = true;
                return Path.Combine(p_strShortFolderPath, strName + strExtension);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetShortFilePathIfExceedsLongPath :: ", ex);
            }
            return p_strFilePath;
        }

        /// <summary>Returns the path, or, when a file is there already, the path with "(n)" after the name.</summary>
        internal string GetNewFilePathIfFileAlreadyExists(string p_strFilePath)
        {
            string strNewFilePath = p_strFilePath;
            int iCounter = 1;
            while (File.Exists(strNewFilePath))
            {
                // The number is always added to the original name, giving "a.msg", "a(1).msg",
                // "a(2).msg" rather than "a(1)(1).msg".
                strNewFilePath = Path.Combine(Path.GetDirectoryName(p_strFilePath), Path.GetFileNameWithoutExtension(p_strFilePath) + "(" + iCounter + ")" + Path.GetExtension(p_strFilePath));
                iCounter++;
            }
            return strNewFilePath;
        }

        #endregion

        #region EML and MSG

        /// <summary>
        /// Writes a temporary EML into p_strEmlFolderPath with the HTML body and, unless p_blnAddAttachments is false,
        /// the item's attachments; returns its path.
        /// </summary>
        internal string CreateTemporaryEmlFileWithHtmlBody(string p_strHtmlBody, ArrayList p_arrAttachments, string p_strTempStorageFolderPath, string p_strEmlFolderPath, string p_strFileNameWithoutExtension, out bool p_blnCreated, bool p_blnAddAttachments = true)
        {
            p_blnCreated = false;
            MimeMessage objMessage = new MimeMessage();
            BodyBuilder objBody = new BodyBuilder();
            // The subject is the file name, and the date is the time of writing, not the item's
            // own.
            objMessage.Subject = p_strFileNameWithoutExtension;
            objMessage.Date = DateTimeOffset.Now;
            objBody.HtmlBody = p_strHtmlBody;
            if (p_blnAddAttachments && p_arrAttachments != null)
            {
                foreach (object objItem in p_arrAttachments)
                {
                    TORTEZA.SysMessagingItems.Attachment objAttachment = objItem as TORTEZA.SysMessagingItems.Attachment;
                    // Entries that are not attachments, or that carry no data, are left out.
                    if (objAttachment == null || objAttachment.AsArray == null)
                    {
                        continue;
                    }
                    // The name falls back from FileName to DisplayName to "attachment".
                    string strName = !string.IsNullOrEmpty(objAttachment.FileName) ? objAttachment.FileName : (!string.IsNullOrEmpty(objAttachment.DisplayName) ? objAttachment.DisplayName : "attachment");
                    // A hidden attachment with a content ID becomes a linked resource, so the HTML
                    // body can reference it by cid. Every other attachment is added as an ordinary
                    // one.
                    MimeEntity objPart = objAttachment.Hidden && !string.IsNullOrEmpty(objAttachment.ContentID)
                        ? objBody.LinkedResources.Add(strName, objAttachment.AsArray)
                        : objBody.Attachments.Add(strName, objAttachment.AsArray);
                    if (objAttachment.Hidden && !string.IsNullOrEmpty(objAttachment.ContentID))
                    {
                        // The ID is stored without its angle brackets, so "<img1@x>" becomes
                        // "img1@x".
                        objPart.ContentId = objAttachment.ContentID.Trim('<', '>');
                    }
                }
            }
            objMessage.Body = objBody.ToMessageBody();
            // The name is cleaned and numbered so that an EML already in the folder is not
            // overwritten.
            string strEmlFilePath = GetNewFilePathIfFileAlreadyExists(Path.Combine(p_strEmlFolderPath, RemoveInvalidCharsFromFileName(p_strFileNameWithoutExtension) + ".eml"));
            objMessage.WriteTo(strEmlFilePath);
            // There is no catch here, so a failing write throws to the caller.
            p_blnCreated = File.Exists(strEmlFilePath);
            return strEmlFilePath;
        }

        /// <summary>
        /// An EML that carries other messages as attachments is written to p_strMsgFilePath here, with the messages
        /// embedded in the MSG; returns false when the EML carries none (or there is no target yet), for the caller's plain conversion.
        /// </summary>
        internal bool CheckEmbededAttachment(string p_strEmlFilePath, string p_strTempStorageFolderPath, string p_strMsgFilePath, bool p_blnDiskFullInfo)
        {
            try
            {
                if (string.IsNullOrEmpty(p_strEmlFilePath) || string.IsNullOrEmpty(p_strMsgFilePath) || !File.Exists(p_strEmlFilePath))
                {
                    return false;
                }
                MimeMessage objMessage = MimeMessage.Load(p_strEmlFilePath);
                foreach (MimeEntity objEntity in objMessage.Attachments)
                {
                    // Only the message's own attachments that are whole messages (MessagePart)
                    // count. The first one found converts the file and ends the loop. A false from
                    // this method can therefore also mean the conversion was tried and failed.
                    if (objEntity is MessagePart)
                    {
                        return ConvertEmlToMSG(p_strEmlFilePath, ref p_strMsgFilePath, p_blnDiskFullInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->CheckEmbededAttachment :: ", ex);
            }
            return false;
        }

        /// <summary>Converts the EML to the MSG file (through MailBee), with the demo text when this is the demo.</summary>
        internal bool ConvertEmlToMSG(string p_strEmlFilePath, ref string p_strMsgFilePath, bool p_blnDiskFullInfo)
        {
            string strDemoEmlFilePath = null;
            try
            {
                if (string.IsNullOrEmpty(p_strEmlFilePath) || string.IsNullOrEmpty(p_strMsgFilePath) || !File.Exists(p_strEmlFilePath))
                {
                    return false;
                }
                string strFolderPath = Path.GetDirectoryName(p_strMsgFilePath);
                // A target given without a folder part skips this step.
                if (!string.IsNullOrEmpty(strFolderPath) && !Directory.Exists(strFolderPath))
                {
                    Directory.CreateDirectory(strFolderPath);
                }
                // In the demo, the text is appended to the first HTML part of a copy in the system
                // temp folder, under a GUID name. The caller's EML is never changed. With no HTML
                // part, or no demo text, the EML is converted as it is.
                if (MessageClass.IsDemoVersion && !string.IsNullOrEmpty(MessageClass.DEMO_HTML_TEXT))
                {
                    MimeMessage objMessage = MimeMessage.Load(p_strEmlFilePath);
                    TextPart objHtml = objMessage.BodyParts.OfType<TextPart>().FirstOrDefault(p => p.IsHtml);
                    if (objHtml != null)
                    {
                        objHtml.Text = objHtml.Text + MessageClass.DEMO_HTML_TEXT;
                        strDemoEmlFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".eml");
                        objMessage.WriteTo(strDemoEmlFilePath);
                        p_strEmlFilePath = strDemoEmlFilePath;
                    }
                }
                MsgConvert objConverter = new MsgConvert();
                objConverter.EmlToMsg(p_strEmlFilePath, p_strMsgFilePath);
                // Success is judged by the file being there after MailBee returns. The caller
                // numbers the path first, so no older file is expected at it.
                return File.Exists(p_strMsgFilePath);
            }
            catch (IOException ioEx)
            {
                // The drive-full event is raised only when the caller asks for it and someone has
                // subscribed. The error is logged either way.
                if (IsDiskFull(ioEx) && p_blnDiskFullInfo && eDriveFullInfo != null)
                {
                    eDriveFullInfo();
                }
                MessageClass.ObjLogger.Error("Methods->ConvertEmlToMSG :: ", ioEx);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->ConvertEmlToMSG :: ", ex);
            }
            finally
            {
                // This runs on success and on failure. DeleteFile ignores null, so it is harmless
                // when no demo copy was made.
                DeleteFile(strDemoEmlFilePath);
            }
            return false;
        }

        /// <summary>Writes the contact's temporary EML as its MSG file, at the destination the parameters give.</summary>
        internal bool ConvertContactToMSG(CreateParams p_objParams, out string p_strSavedFilePath, string p_strEmlFilePath, bool p_blnDiskFullInfo, out bool p_blnFileNameChanged, out string p_strOriginalFilePath)
        {
            return ConvertItemEmlToMSG(p_objParams, out p_strSavedFilePath, p_strEmlFilePath, p_blnDiskFullInfo, out p_blnFileNameChanged, out p_strOriginalFilePath);
        }

        /// <summary>Writes an item's temporary EML as its MSG file, at the destination the parameters give.</summary>
        internal bool ConvertMailToMSG(CreateParams p_objParams, out string p_strSavedFilePath, string p_strEmlFilePath, bool p_blnDiskFullInfo, out bool p_blnFileNameChanged, out string p_strOriginalFilePath)
        {
            return ConvertItemEmlToMSG(p_objParams, out p_strSavedFilePath, p_strEmlFilePath, p_blnDiskFullInfo, out p_blnFileNameChanged, out p_strOriginalFilePath);
        }

        private bool ConvertItemEmlToMSG(CreateParams p_objParams, out string p_strSavedFilePath, string p_strEmlFilePath, bool p_blnDiskFullInfo, out bool p_blnFileNameChanged, out string p_strOriginalFilePath)
        {
            p_strSavedFilePath = null;
            p_blnFileNameChanged = false;
            p_strOriginalFilePath = null;
            try
            {
                // The intended path is always returned to the caller, so it can be compared with
                // p_strSavedFilePath when the file was moved or renamed.
                p_strOriginalFilePath = Path.Combine(p_objParams.DestinationFolderPath, p_objParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension);
                // The path is shortened before it is numbered, so the "(n)" check is made on the
                // path that is actually written.
                string strFilePath = GetShortFilePathIfExceedsLongPath(p_objParams.ShortFolderPath, p_strOriginalFilePath, false, out p_blnFileNameChanged);
                strFilePath = GetNewFilePathIfFileAlreadyExists(strFilePath);
                if (ConvertEmlToMSG(p_strEmlFilePath, ref strFilePath, p_blnDiskFullInfo))
                {
                    p_strSavedFilePath = strFilePath;
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->ConvertItemEmlToMSG :: ", ex);
            }
            return false;
        }

        /// <summary>True for the error a full disk gives: Windows' ERROR_DISK_FULL (0x70) or Linux's ENOSPC as Mono reports it (0x27).</summary>
        private bool IsDiskFull(IOException p_objException)
        {
            // The low 16 bits of an HResult carry the system error code, e.g. 0x80070070 gives
            // 0x70. The message check matches only that English text.
            int iCode = p_objException.HResult & 0xFFFF;
            return iCode == 0x70 || iCode == 0x27 || p_objException.Message.Contains("There is not enough space on the disk.");
        }

        #endregion

        #region RTF

        /// <summary>The RTF as HTML (through Itenso), or null.</summary>
        internal string ConvertRtfToHtml(string p_strRtf)
        {
            if (string.IsNullOrEmpty(p_strRtf))
            {
                // Callers get null both for empty RTF and for RTF that cannot be read.
                return null;
            }
            try
            {
                IRtfDocument objDocument = RtfInterpreterTool.BuildDoc(p_strRtf);
                RtfHtmlConverter objConverter = new RtfHtmlConverter(objDocument);
                return objConverter.Convert();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->ConvertRtfToHtml :: ", ex);
            }
            return null;
        }

        /// <summary>The RTF's plain text (through Itenso), or the RTF itself when it cannot be read.</summary>
        internal string GetPlainTextFromRtfScript(string p_strRtf)
        {
            if (string.IsNullOrEmpty(p_strRtf))
            {
                return p_strRtf;
            }
            try
            {
                RtfTextConverter objConverter = new RtfTextConverter();
                RtfInterpreterTool.Interpret(p_strRtf, objConverter);
                return objConverter.PlainText;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetPlainTextFromRtfScript :: ", ex);
            }
            // On failure the raw RTF is returned, so callers get control words rather than
            // nothing.
            return p_strRtf;
        }

        #endregion

        #region Properties as HTML

        /// <summary>
        /// Reads the properties to show from the XML file: &lt;Property Name="..." DisplayName="..." ShowInMSG="true|false" /&gt;
        /// elements, in the order to show them.
        /// </summary>
        internal Dictionary<string, PropertyDetails> GetPropertyDetailsFromXMLFile(string p_strXmlFilePath)
        {
            Dictionary<string, PropertyDetails> dictPropertyDetails = new Dictionary<string, PropertyDetails>();
            try
            {
                XmlDocument objDocument = new XmlDocument();
                // No DTDs or external entities are fetched while loading.
                objDocument.XmlResolver = null;
                objDocument.Load(p_strXmlFilePath);
                foreach (XmlElement objElement in objDocument.SelectNodes("//Property"))
                {
                    PropertyDetails objDetails = new PropertyDetails();
                    objDetails.Name = objElement.GetAttribute("Name");
                    objDetails.DisplayName = objElement.HasAttribute("DisplayName") ? objElement.GetAttribute("DisplayName") : objDetails.Name;
                    if (objElement.HasAttribute("ShowInMSG"))
                    {
                        // XmlConvert.ToBoolean takes only "true", "false", "1" and "0", so "True"
                        // is lowercased first. Any other value throws and ends the reading, and
                        // the properties read before it are still returned.
                        objDetails.ShowInMSG = XmlConvert.ToBoolean(objElement.GetAttribute("ShowInMSG").ToLowerInvariant());
                    }
                    // Nameless entries are skipped. For a duplicate name the first entry wins.
                    if (!string.IsNullOrEmpty(objDetails.Name) && !dictPropertyDetails.ContainsKey(objDetails.Name))
                    {
                        dictPropertyDetails.Add(objDetails.Name, objDetails);
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing or unreadable file gives an empty dictionary, so nothing is shown
                // rather than an error.
                MessageClass.ObjLogger.Error("Methods->GetPropertyDetailsFromXMLFile :: " + p_strXmlFilePath, ex);
            }
            return dictPropertyDetails;
        }

        internal void AddHtmlHeaderDetails(string p_strCssFilePath, ref StringBuilder p_sbHtml)
        {
            p_sbHtml.Append("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            try
            {
                if (!string.IsNullOrEmpty(p_strCssFilePath) && File.Exists(p_strCssFilePath))
                {
                    // The CSS is inlined with its line breaks turned into spaces. A read error
                    // leaves out only the style, and head and body are still opened.
                    p_sbHtml.Append("<style type=\"text/css\">" + File.ReadAllText(p_strCssFilePath).Replace("\r", "").Replace("\n", " ") + "</style>");
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->AddHtmlHeaderDetails :: ", ex);
            }
            p_sbHtml.Append("</head><body>");
        }

        internal void AddHtmlFooterDetails(ref StringBuilder p_sbHtml)
        {
            // This also closes the table, so the caller must open one after the header.
            p_sbHtml.Append("</table></body></html>");
        }

        /// <summary>Appends one row of the property table; an empty value gives no row.</summary>
        internal void AppendPropertyNameAndValue(string p_strDisplayName, object p_objValue, ref StringBuilder p_sbHtml)
        {
            string strValue = FormatValue(p_objValue);
            if (string.IsNullOrEmpty(strValue))
            {
                return;
            }
            // Only the display name is encoded here, because FormatValue has already encoded the
            // value or kept it as HTML.
            p_sbHtml.Append("<tr><td><b>" + System.Net.WebUtility.HtmlEncode(p_strDisplayName) + "</b></td><td>" + strValue + "</td></tr>");
        }

        internal void AppendCustomProperties(Hashtable p_objCustomProperties, ref StringBuilder p_sbHtml)
        {
            if (p_objCustomProperties == null)
            {
                return;
            }
            foreach (DictionaryEntry objEntry in p_objCustomProperties)
            {
                // Hashtable order is not defined, so custom properties appear in no set order.
                AppendPropertyNameAndValue(Convert.ToString(objEntry.Key), objEntry.Value, ref p_sbHtml);
            }
        }

        /// <summary>Appends the recurrence's fields and properties that the property list names.</summary>
        internal void AppendRecurrenceProperties(object p_objRecurrence, ref StringBuilder p_sbHtml, Dictionary<string, PropertyDetails> p_dictPropertyDetails)
        {
            if (p_objRecurrence == null || p_dictPropertyDetails == null)
            {
                return;
            }
            foreach (PropertyDetails objDetails in p_dictPropertyDetails.Values)
            {
                // Members the recurrence lacks give null, and so no row.
                if (objDetails.ShowInMSG)
                {
                    AppendPropertyNameAndValue(objDetails.DisplayName, GetFieldValue(p_objRecurrence, objDetails.Name), ref p_sbHtml);
                }
            }
        }

        /// <summary>The value of the item's public field or property of that name, or null.</summary>
        internal object GetFieldValue(object p_objItem, string p_strName)
        {
            if (p_objItem == null || string.IsNullOrEmpty(p_strName))
            {
                return null;
            }
            // IgnoreCase lets the XML names differ in case from the members. Fields are tried
            // before properties.
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            FieldInfo objField = p_objItem.GetType().GetField(p_strName, flags);
            if (objField != null)
            {
                return objField.GetValue(p_objItem);
            }
            PropertyInfo objProperty = p_objItem.GetType().GetProperty(p_strName, flags);
            // Indexers are skipped, because reading one needs arguments.
            if (objProperty != null && objProperty.GetIndexParameters().Length == 0)
            {
                return objProperty.GetValue(p_objItem, null);
            }
            return null;
        }

        internal string GetAttachmentNames(ArrayList p_arrAttachments)
        {
            List<string> lstNames = new List<string>();
            if (p_arrAttachments != null)
            {
                foreach (object objItem in p_arrAttachments)
                {
                    TORTEZA.SysMessagingItems.Attachment objAttachment = objItem as TORTEZA.SysMessagingItems.Attachment;
                    if (objAttachment != null)
                    {
                        // With both names empty, the entry is blank in the joined list.
                        lstNames.Add(!string.IsNullOrEmpty(objAttachment.FileName) ? objAttachment.FileName : objAttachment.DisplayName);
                    }
                }
            }
            return string.Join("; ", lstNames.ToArray());
        }

        internal string GetImportanceString(int p_iImportance)
        {
            switch (p_iImportance)
            {
                case 0: return "Low";
                case 1: return "Normal";
                case 2: return "High";
                // Unknown values are shown as their number.
                default: return p_iImportance.ToString();
            }
        }

        internal string GetIPMClassString(string p_strIPMClass)
        {
            if (string.IsNullOrEmpty(p_strIPMClass))
            {
                return p_strIPMClass;
            }
            // Only exact classes are matched, ignoring case. A class like "IPM.Note.SMIME" comes
            // back as it is.
            switch (p_strIPMClass.ToUpperInvariant())
            {
                case "IPM.NOTE": return "Mail";
                case "IPM.CONTACT": return "Contact";
                case "IPM.DISTLIST": return "Distribution List";
                case "IPM.APPOINTMENT": return "Appointment";
                case "IPM.TASK": return "Task";
                case "IPM.STICKYNOTE": return "Note";
                case "IPM.ACTIVITY": return "Journal Entry";
                default: return p_strIPMClass;
            }
        }

        /// <summary>The appointment's meeting status (Outlook's OlMeetingStatus).</summary>
        internal string GetAppointmentString(int p_iAppointmentType)
        {
            switch (p_iAppointmentType)
            {
                case 0: return "Appointment";
                case 1: return "Meeting";
                case 3: return "Meeting Received";
                case 5: return "Meeting Canceled";
                default: return p_iAppointmentType.ToString();
            }
        }

        /// <summary>The appointment's busy status (Outlook's OlBusyStatus).</summary>
        internal string GetBusyString(BusyStatus p_iBusyStatus)
        {
            switch ((int)p_iBusyStatus)
            {
                case 0: return "Free";
                case 1: return "Tentative";
                case 2: return "Busy";
                case 3: return "Out of Office";
                default: return p_iBusyStatus.ToString();
            }
        }

        /// <summary>The recurrence type (Outlook's OlRecurrenceType).</summary>
        internal string GetRecurrenceTypeString(int p_iRecurrenceType)
        {
            switch (p_iRecurrenceType)
            {
                case 0: return "Daily";
                case 1: return "Weekly";
                case 2: return "Monthly";
                case 3: return "Monthly on the nth day";
                case 5: return "Yearly";
                case 6: return "Yearly on the nth day";
                default: return p_iRecurrenceType.ToString();
            }
        }

        /// <summary>A value as table text: HTML as it is, dates in the local form, lists joined; null, empty and unset dates as "".</summary>
        private string FormatValue(object p_objValue)
        {
            if (p_objValue == null)
            {
                return null;
            }
            if (p_objValue is DateTime)
            {
                DateTime dtValue = (DateTime)p_objValue;
                // MinValue and MaxValue count as unset and give no row. Other dates use the
                // current culture's format.
                return dtValue == DateTime.MinValue || dtValue == DateTime.MaxValue ? null : dtValue.ToString();
            }
            if (p_objValue is string)
            {
                string strValue = (string)p_objValue;
                // After any leading whitespace, a string starting with "<" is taken as HTML and
                // inserted unencoded. Anything else is encoded, so "a < b" stays text.
                return strValue.TrimStart().StartsWith("<") ? strValue : System.Net.WebUtility.HtmlEncode(strValue);
            }
            // Strings are handled above because a string is itself IEnumerable, and would
            // otherwise be split into characters.
            if (p_objValue is IEnumerable)
            {
                List<string> lstValues = new List<string>();
                foreach (object objValue in (IEnumerable)p_objValue)
                {
                    // Null items give empty entries, so [a, null] becomes "a; ".
                    lstValues.Add(FormatValue(objValue));
                }
                return string.Join("; ", lstValues.ToArray());
            }
            return System.Net.WebUtility.HtmlEncode(Convert.ToString(p_objValue));
        }

        #endregion
    }
}

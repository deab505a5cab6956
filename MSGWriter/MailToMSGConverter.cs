/*
 * Writes a mail item to an MSG file along two separate paths. SaveMailUsingAspose loads the item's
 * source EML with Aspose.Email, replaces its To, CC and BCC lists with the item's
 * semicolon-separated values, clears Reply-To, fills From and Subject only when the EML lacks
 * them, overrides the date with SentOn, and saves it as a Unicode MSG under a name not yet used.
 * SaveMail instead hands the EML to the Methods helper, trying CheckEmbededAttachment and then
 * ConvertEmlToMSG, and repeats both with a shortened path when a long path fails. Both log errors
 * and return false, and full-disk notices from Methods are passed on through eDriveFullInfo.
 */
using System;
using System.Collections;

using TORTEZA.Writer;
using log4net;
using MailBee.Outlook;
using MailBee.Mime;
using System.IO;
using TORTEZA.SysMessagingItems;
using Aspose.Email;
using Aspose.Email.Mime;
using Itenso.Rtf.Converter.Html;
using Itenso.Rtf.Interpreter;

namespace MSGWriter
{
    class MailToMSGConverter
    {
        #region Variables
        Methods objMethods;
        /// <summary>
        /// Set by SaveMail from its parameter and read by convertMailToMSG; the Aspose path does
        /// not use it.
        /// </summary>
        public bool m_diskFullInfo = true;
        #endregion

        public delegate void ExportDriveFullInfo();
        public event ExportDriveFullInfo eDriveFullInfo;

        public MailToMSGConverter()
        {
            try
            {
                // Configure log4net 
                log4net.Config.XmlConfigurator.Configure();
                objMethods = new Methods();
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);
                // LicenseKey is set through the type name, so it applies to every MsgConvert
                // instance, including the one in ModifyMSGProperties.
                MsgConvert.LicenseKey = MessageClass.RegKey;
            }
            catch (Exception er)
            {
                MessageClass.ObjLogger.Error("MailToMSGConverter->MailToMSGConverter :: ", er);
                MessageClass.ObjLogger.Error(" StackTrace:: " + er.StackTrace);
            }
        }

        /// <summary>
        /// Relays the notice only when someone has subscribed; an exception thrown by a subscriber
        /// is logged and not propagated.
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
                MessageClass.ObjLogger.Error("MailToMSGConverter->objMethods_eDriveFullInfo :: ", er);
                MessageClass.ObjLogger.Error(" StackTrace:: " + er.StackTrace);
            }
        }


        /// <summary>
        /// Stores Properties of Mail Item
        /// </summary>
        internal bool SaveMailUsingAspose(CreateParams ObjParams, out string SavedFilePath, out bool FileNameChanged, bool p_DiskFullInfo,out string OriginalPath)
        {
            // The out values are preset, so the caller sees null or false if convertMailToMSG_2
            // throws.
            bool blnRetVal = false;
            FileNameChanged = false;
            p_DiskFullInfo = false;
            SavedFilePath = null;
            OriginalPath = null;
            try
            {
                blnRetVal = convertMailToMSG_2(ObjParams, out SavedFilePath, out FileNameChanged, out OriginalPath);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("MailToMSGConverter->SaveMailUsingAspose :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
            return blnRetVal;
        }

        /// <summary>
        /// Returns true only after the Save call succeeds. OriginalPath holds the intended path,
        /// while SavedFilePath holds the path actually written, which may be shortened or renamed.
        /// </summary>
        private bool convertMailToMSG_2(CreateParams ObjParams, out string SavedFilePath, out bool FileNameChanged, out string OriginalPath)
        {
            bool blnRetVal = false;
            string strFilePath = null;
            SavedFilePath = null;
            bool blnFileNameChanged = false;
            // A static flag on Methods, reset at the start of each conversion.
            Methods.m_pathChanged = false;
            FileNameChanged = false;
            Aspose.Email.Mail.MailMessage objAsposeMsg = null;
            OriginalPath = null;
            string[] delimiterEmailAddresses = new string[] { ";" };
            try
            {
                blnRetVal = objMethods.ValidateParameters(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension, ObjParams.objGenericMsgItem);
                if (!blnRetVal)
                {
                    return false;
                }
                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);

                // Removes every trailing dot, so "notes.." becomes "notes" and the file is not
                // named "notes...msg".
                if (ObjParams.DestinationFileNameWithoutExtension.EndsWith(".")) 
                    ObjParams.DestinationFileNameWithoutExtension = ObjParams.DestinationFileNameWithoutExtension.TrimEnd('.');
                // The demo settings go into static MessageClass fields, so they stay in effect for
                // later conversions as well.
                if (ObjParams.demoLimitationDetails != null)
                {
                    MessageClass.DEMO_HTML_TEXT = ObjParams.demoLimitationDetails.HTMLDEMOTEXT;
                    MessageClass.IsDemoVersion = ObjParams.demoLimitationDetails.IS_DEMO_VERSION;
                }
                strFilePath = Path.Combine(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension);

                // Captured before shortening or renaming, so the caller can compare it with
                // SavedFilePath.
                OriginalPath = strFilePath;

                strFilePath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath, strFilePath, false, out blnFileNameChanged);

                // Reflects only the shortening step; a rename made by the next call for an
                // existing file does not set it.
                FileNameChanged = blnFileNameChanged;
                strFilePath = objMethods.GetNewFilePathIfFileAlreadyExists(strFilePath);

                // The item must be a Mail whose m_strEMLFilePath points to a readable EML;
                // otherwise the outer catch logs the failure and false is returned.
                objAsposeMsg = Aspose.Email.Mail.MailMessage.Load(((Mail)ObjParams.objGenericMsgItem).m_strEMLFilePath, Aspose.Email.Mail.MailMessageLoadOptions.DefaultEml);
                objAsposeMsg.ReplyToList.Clear();

                #region TO
                // The EML's recipients are replaced by the item's list. "a@x;;b@y;" gives two
                // addresses because empty entries are removed, and an empty To adds a single space
                // entry. Any exception is swallowed, leaving the list as it stood at the failure.
                try
                {
                    objAsposeMsg.To.Clear();
                    if (!string.IsNullOrEmpty(((Mail)ObjParams.objGenericMsgItem).To))
                    {
                        string[] strTo = ((Mail)ObjParams.objGenericMsgItem).To.Split(delimiterEmailAddresses, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String emailAdd in strTo)
                        {
                            objAsposeMsg.To.Add(new Aspose.Email.Mail.MailAddress(emailAdd, true));
                        }
                    }
                    else
                    {
                        objAsposeMsg.To.Add(" ");
                    }
                }
                catch (Exception)
                {
                }
                #endregion

                #region CC

                // Same replacement as for To, applied to CC.
                try
                {
                    objAsposeMsg.CC.Clear();
                    if (!string.IsNullOrEmpty(((Mail)ObjParams.objGenericMsgItem).CC))
                    {
                        string[] strCC = ((Mail)ObjParams.objGenericMsgItem).CC.Split(delimiterEmailAddresses, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String emailAdd in strCC)
                        {
                            objAsposeMsg.CC.Add(new Aspose.Email.Mail.MailAddress(emailAdd, true));
                        }
                    }
                    else
                    {
                        objAsposeMsg.CC.Add(" ");
                    }
                }
                catch (Exception)
                {
                }


                #endregion
                #region BCC
                // Same replacement as for To, applied to BCC.
                try
                {
                    objAsposeMsg.Bcc.Clear();
                    if (!string.IsNullOrEmpty(((Mail)ObjParams.objGenericMsgItem).BCC))
                    {
                        string[] strBCC = ((Mail)ObjParams.objGenericMsgItem).BCC.Split(delimiterEmailAddresses, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String emailAdd in strBCC)
                        {
                            objAsposeMsg.Bcc.Add(new Aspose.Email.Mail.MailAddress(emailAdd, true));
                        }
                    }
                    else
                    {
                        objAsposeMsg.Bcc.Add(" ");
                    }
                }
                catch (Exception)
                {
                }

                #endregion

                try
                {
                    // A sender already in the EML is kept. Otherwise SenderEmailAddress is
                    // preferred over SenderName, and an empty address is used when both are
                    // missing.
                    if (objAsposeMsg.From.Count == 0)
                    {
                        if (!string.IsNullOrEmpty(((Mail)ObjParams.objGenericMsgItem).SenderEmailAddress) || !string.IsNullOrEmpty(((Mail)ObjParams.objGenericMsgItem).SenderName))
                        {
                            if (!string.IsNullOrEmpty(((Mail)ObjParams.objGenericMsgItem).SenderEmailAddress))
                            {
                                string strFromAdd = ((Mail)ObjParams.objGenericMsgItem).SenderEmailAddress;
                                objAsposeMsg.From = new Aspose.Email.Mail.MailAddress(strFromAdd, true);
                            }
                            else
                            {
                                string strFromAdd = ((Mail)ObjParams.objGenericMsgItem).SenderName;
                                objAsposeMsg.From = new Aspose.Email.Mail.MailAddress(strFromAdd, true);
                            }
                        }
                        else
                        {
                            objAsposeMsg.From = new Aspose.Email.Mail.MailAddress("", true);
                        }
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    // The item's subject is used only when the EML has none.
                    if (!string.IsNullOrEmpty(((Mail)ObjParams.objGenericMsgItem).Subject))
                    {
                        if (String.IsNullOrEmpty(objAsposeMsg.Subject))
                        {
                            string strSubj = ((Mail)ObjParams.objGenericMsgItem).Subject;
                            objAsposeMsg.Subject = strSubj;
                        }
                    }
                }
                catch (Exception)
                {
                }

                // MinValue means no sent date is known; any other value replaces the EML's date.
                if (((Mail)ObjParams.objGenericMsgItem).SentOn != DateTime.MinValue)
                {
                    try
                    {
                        objAsposeMsg.Date = ((Mail)ObjParams.objGenericMsgItem).SentOn;
                    }
                    catch (Exception)
                    {
                    }
                }

                // Not wrapped like the steps above, so a failed save reaches the outer catch
                // blocks with blnRetVal false and SavedFilePath null.
                objAsposeMsg.Save(strFilePath, Aspose.Email.Mail.SaveOptions.DefaultMsgUnicode);
                SavedFilePath = strFilePath;
                blnRetVal = true;
            }
            catch (IOException ioe)
            {
                // A full disk is recognised by the exception's message text; subscribers are
                // notified before the error is logged.
                if (ioe.Message.Contains("There is not enough space on the disk."))
                {
                    objMethods_eDriveFullInfo();
                }
                MessageClass.ObjLogger.Error("MailToMSGConverter->convertMailToMSG_2 :: ", ioe);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ioe.StackTrace);

            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("MailToMSGConverter->convertMailToMSG_2 :: ", Ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + Ex.StackTrace);

            }
            finally
            {
                // Runs on every path, including the early return after failed validation, when the
                // message is still null.
                if (objAsposeMsg != null)
                {
                    objAsposeMsg.Dispose();
                }
            }

            return blnRetVal;
        }


        internal bool SaveMail(CreateParams ObjParams, out string SavedFilePath, out bool FileNameChanged, bool p_DiskFullInfo)
        {
            bool blnRetVal = false;
            SavedFilePath = null;
            FileNameChanged = false;
            // Stored before conversion because convertMailToMSG passes the field to the Methods
            // calls.
            m_diskFullInfo = p_DiskFullInfo;
            try
            {
                blnRetVal = convertMailToMSG(ObjParams, out SavedFilePath, out FileNameChanged);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("MailToMSGConverter->SaveMail :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
            }
            return blnRetVal;
        }

        /// <summary>
        /// Round-trips the MSG through MailBee: it reads the file, sets the Received header from
        /// ReceivedDateTime and DateSent from SentOn, removes the existing file, and writes the
        /// result back to the same path. Errors are only logged.
        /// </summary>
        private void ModifyMSGProperties(string SavedFilePath, CreateParams ObjParams)
        {
            MailMessage objMailbeeMsg = new MailMessage();
            Mail objMail = null;
            MsgConvert objMsg = new MsgConvert();
            try
            {
                objMail = ((Mail)ObjParams.objGenericMsgItem);
                objMailbeeMsg = objMsg.MsgToMailMessage(SavedFilePath);
                // Convert.ToString formats the date with the current culture.
                objMailbeeMsg.Headers["Received"] = Convert.ToString(objMail.ReceivedDateTime);
                objMailbeeMsg.DateSent = objMail.SentOn;
                if (File.Exists(SavedFilePath))
                {
                    File.Delete(SavedFilePath);
                }
                objMsg.MailMessageToMsg(objMailbeeMsg, SavedFilePath);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("MailToMSGConverter-> == ModifyMSGProperties  :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
        }

        /// <summary>
        /// Unlike convertMailToMSG_2, this path neither trims trailing dots nor picks a fresh name
        /// for an existing file; the Methods helpers do the writing.
        /// </summary>
        private bool convertMailToMSG(CreateParams ObjParams, out string SavedFilePath, out bool FileNameChanged)
        {
            bool blnRetVal = false;
            string strFilePath = null;
            SavedFilePath = null;
            bool blnFileNameChanged = false;
            FileNameChanged = false;
            try
            {
                blnRetVal = objMethods.ValidateParameters(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension, ObjParams.objGenericMsgItem);
                if (!blnRetVal)
                {
                    return false;
                }
                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);
                if (ObjParams.demoLimitationDetails != null)
                {
                    MessageClass.DEMO_HTML_TEXT = ObjParams.demoLimitationDetails.HTMLDEMOTEXT;
                    MessageClass.IsDemoVersion = ObjParams.demoLimitationDetails.IS_DEMO_VERSION;
                }
                strFilePath = Path.Combine(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension);

                // This first pass shortens the path only when it is too long; the second pass
                // below uses the other mode.
                strFilePath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath, strFilePath, false, out blnFileNameChanged);

                FileNameChanged = blnFileNameChanged;
                blnRetVal = objMethods.CheckEmbededAttachment(((Mail)ObjParams.objGenericMsgItem).m_strEMLFilePath, ObjParams.TempStorageFolderPath, strFilePath, m_diskFullInfo);
                if (!blnRetVal)
                {
                    // Passed by ref, so any path change made by the helper becomes SavedFilePath.
                    blnRetVal = objMethods.ConvertEmlToMSG(((Mail)ObjParams.objGenericMsgItem).m_strEMLFilePath, ref strFilePath, m_diskFullInfo);
                }
                // The retry happens only when both attempts failed, the path still counts as long,
                // and a short folder was supplied; FileNameChanged then comes from this second
                // shortening.
                if (!blnRetVal && objMethods.IsLongFilePath(strFilePath) && !string.IsNullOrEmpty(ObjParams.ShortFolderPath))
                {
                    strFilePath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath, strFilePath,true, out blnFileNameChanged);
                    FileNameChanged = blnFileNameChanged;
                    blnRetVal = objMethods.CheckEmbededAttachment(((Mail)ObjParams.objGenericMsgItem).m_strEMLFilePath, ObjParams.TempStorageFolderPath, strFilePath, m_diskFullInfo);
                    if (!blnRetVal)
                    {
                        blnRetVal = objMethods.ConvertEmlToMSG(((Mail)ObjParams.objGenericMsgItem).m_strEMLFilePath, ref strFilePath, m_diskFullInfo);
                    }
                }
                // Set even when both attempts failed, so callers must check the return value, not
                // just whether the path is non-null.
                SavedFilePath = strFilePath;
            }
            catch (Exception Ex)
            {
                // An exception here leaves SavedFilePath null and returns false, unless a
                // conversion already succeeded before it.
                MessageClass.ObjLogger.Error("MailToMSGConverter->convertMailToMSG :: ", Ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + Ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
                strFilePath = null;
            }

            return blnRetVal;

        }


    }
}

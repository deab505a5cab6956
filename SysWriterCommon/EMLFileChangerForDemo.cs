/*
 * Marks messages for demo use by injecting a given text. AddDemoTextToEML loads an EML file with
 * Chilkat and has ParserForBodyReplacer wrap the HTML body in the text. It then saves the result
 * under a new GUID name beside the source and returns that path through its ref argument.
 * AddDemoConstraints uses reflection to add the text to named properties of a GenericMessageItem,
 * sending address properties through getAddressValue, and then regenerates the EML for IPM_NOTE
 * items. DEMO_HTML_TEXT is instance state that AddDemoTextToEML sets before ParserForBodyReplacer
 * reads it. Exceptions are logged rather than rethrown.
 */
using System;
using System.Collections;
using System.IO;
using Chilkat;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;

namespace TORTEZA.Writer.SysWriterCommon
{
    /// <summary>
    /// Change EML File for DEMO usage.
    /// </summary>
    public class EMLFileChangerForDemo
    {
        #region Private Member Variable
        private string CLASS_NAME = "EMLFileChangerForDemo";
        /// <summary>
        /// Written by AddDemoTextToEML and read by ParserForBodyReplacer; because it is shared
        /// instance state, concurrent calls on one instance would see each other's text.
        /// </summary>
        private string DEMO_HTML_TEXT = null;
        /// <summary>
        /// Created in the constructor with the class name; every catch block in this class reports
        /// through it.
        /// </summary>
        private Logger.ExceptionLogger m_objExceptionLogger = null;
        public ArrayList DemoFields = new ArrayList();
        #endregion

        #region Construtor
        public EMLFileChangerForDemo()
        {
            m_objExceptionLogger = new Logger.ExceptionLogger(CLASS_NAME);
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Creating new EML File by appending Demo Text and return the new EML file path.
        /// </summary>
        public void AddDemoTextToEML(ref string p_strEmlPath, string p_strDemoText)
        {
            Chilkat.Email objMail = null;
            try
            {
                DEMO_HTML_TEXT = p_strDemoText;
                objMail = new Chilkat.Email();
                if (File.Exists(p_strEmlPath))
                {
                    // The new file goes in the source file's parent folder under a fresh GUID
                    // name, so the original EML is never overwritten.
                    string p_strTempEMLPath = Directory.GetParent(p_strEmlPath) + @"\" + Guid.NewGuid().ToString() + ".eml";
                    objMail.LoadEml(p_strEmlPath);
                    if (null != objMail)
                    {
                        //Getting mail HTML Body.
                        ParserForBodyReplacer(ref objMail);
                        objMail.SaveEml(p_strTempEMLPath);
                    }
                    // The caller's path is swapped only on this branch: if the source file does
                    // not exist, or an exception is thrown earlier, the ref argument keeps the
                    // value passed in.
                    p_strEmlPath = p_strTempEMLPath;
                }
            }
            catch (Exception objException)
            {
                // Failures are only logged; a caller can tell whether a new file was produced only
                // by checking whether the path changed.
                m_objExceptionLogger.LogError(CLASS_NAME, "AddDemoTextToEML", objException);
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Picks an insertion point in order: an exact "&lt;body&gt;" tag, then an exact
        /// "&lt;head&gt;" tag, then the whole body string. A tag with attributes, such as "&lt;body
        /// class=x&gt;", does not match and falls through to the next case.
        /// </summary>
        private void ParserForBodyReplacer(ref Email f_objChilKatMailobj)
        {
            int intBodyEnd = 0;
            string strBodyContent = null;
            try
            {
                strBodyContent = f_objChilKatMailobj.GetHtmlBody();
                if(!string.IsNullOrEmpty(strBodyContent))
                {
                    if (strBodyContent.Contains("<body>"))
                    {
                        intBodyEnd = strBodyContent.IndexOf("<body>");
                        if (!string.IsNullOrEmpty(DEMO_HTML_TEXT))
                            strBodyContent = strBodyContent.Insert((intBodyEnd + 6), DEMO_HTML_TEXT);
                        intBodyEnd = strBodyContent.LastIndexOf("</body>");
                        // Example: "<html><body>Hi</body></html>" with text "X" first becomes
                        // "<body>XHi</body>", and after this insert before the last "</body>" it
                        // becomes "<body>XHiX</body>".
                        strBodyContent = strBodyContent.Insert(intBodyEnd, DEMO_HTML_TEXT);
                    }
                    else if (strBodyContent.Contains("<head>"))
                    {
                        // Same pattern for the head element; "<head>" is also 6 characters long,
                        // so the same offset applies.
                        intBodyEnd = strBodyContent.IndexOf("<head>");
                        if (!string.IsNullOrEmpty(DEMO_HTML_TEXT))
                            strBodyContent = strBodyContent.Insert((intBodyEnd + 6), DEMO_HTML_TEXT);
                        intBodyEnd = strBodyContent.LastIndexOf("</head>");
                        strBodyContent = strBodyContent.Insert(intBodyEnd, DEMO_HTML_TEXT);
                    }
                    else
                    {
                        // With no recognised tag the text wraps the whole body on both sides, e.g.
                        // "Hi" with "X" becomes "XHiX".
                        strBodyContent = DEMO_HTML_TEXT + strBodyContent + DEMO_HTML_TEXT;
                    }
                }
                else
                {
                    // A null or empty HTML body is replaced by a minimal HTML document that holds
                    // only the demo text.
                    strBodyContent = "<html><body>" + DEMO_HTML_TEXT + "</body></html>";
                }
                // Reached only if no exception occurred above; on failure the mail keeps its
                // original HTML body and the error is logged.
                f_objChilKatMailobj.SetHtmlBody(strBodyContent);
                
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "ParserForBodyReplacer", objException);
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// To Add Constraints to the Demo File (i.e. Adding Demo Text to Subject, Recipients ...So on).
        /// </summary>
        public bool AddDemoConstraints(string[] p_DemoFields,
                                                    ref GenericMessageItem p_GenricItem,
                                                    DemoPostion p_DemoTextPostion,
                                                    string p_DemoText,
                                                    string p_tempEMlFolder)
        {
            bool blnReturn = false;
            object objValue = null;
            System.Reflection.PropertyInfo objPropInfo = null;
            ArrayList objAddressFields = new ArrayList();
            try
            {
                // Properties named in this list get address-aware rewriting; every other named
                // property gets plain string concatenation.
                objAddressFields = getAddressFields();
                string strField;
                for (int intDemIndex = 0; intDemIndex < p_DemoFields.Length; intDemIndex++)
                {
                    try
                    {
                        strField = p_DemoFields[intDemIndex];
                        //Reading the values of Fields in Generic Mesage item.
                        objPropInfo = p_GenricItem.GetType().GetProperty(strField);
                        objValue = objPropInfo.GetValue(p_GenricItem, null);

                        //Concat the Demo Constraint value based on Demo to the field value.
                        if (objAddressFields.Contains(objPropInfo.Name))
                        {
                            objValue = getAddressValue(objValue.ToString(), p_DemoText, p_DemoTextPostion);
                        }
                        else
                        {
                            // Example with text "DEMO" on a value "Hi": Suffix (and its alias
                            // RIGHT) gives "HiDEMO", Prefix gives "DEMOHi", and Both gives
                            // "DEMOHiDEMO".
                            switch (p_DemoTextPostion)
                            {
                                case DemoPostion.Suffix:
                                    objValue = objValue + (string)p_DemoText;
                                    break;
                                case DemoPostion.Prefix:
                                    objValue = (string)p_DemoText + objValue;
                                    break;
                                default:
                                    objValue = (string)p_DemoText + objValue + (string)p_DemoText;
                                    break;
                            }
                        }
                        //Setting the Demo Constraint value to the field value.
                        objPropInfo.SetValue(p_GenricItem, objValue, null);
                    }
                    catch (Exception objException)
                    {
                        m_objExceptionLogger.LogError(CLASS_NAME, "AddDemoConstraints", "Iterating Fields", objException);
                    }
                    finally
                    {
                        objPropInfo = null;
                        objValue = null;
                    }
                }

                #region Saving EML Attachement with Demo modification
                // Only mail items are re-serialized, and the cast below depends on IPM_NOTE
                // meaning that the item is a Mail.
                if (p_GenricItem.m_objIPMClassType == IPMClassType.IPM_NOTE)
                {
                    Mail objMailGenMessageItem = (Mail)p_GenricItem;
                    string strLocationOfEML = objMailGenMessageItem.m_strEMLFilePath;
                    MailManipulator objMailManipulator = new MailManipulator();
                    // Runs after every field has been changed, so it receives the altered item;
                    // the local is passed by ref and written back to p_GenricItem on the next
                    // line.
                    objMailManipulator.convertEmailItemToEml(ref objMailGenMessageItem, strLocationOfEML, p_tempEMlFolder);
                    p_GenricItem = objMailGenMessageItem;
                }
                #endregion
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "AddDemoConstraints", objException);
                blnReturn = false;
            }
            return blnReturn;
        }
        #endregion

        /// <summary>
        /// These names are compared with PropertyInfo.Name, so matching is exact and
        /// case-sensitive; a new list is built on every call.
        /// </summary>
        private ArrayList getAddressFields()
        {
            ArrayList objAddressField = new ArrayList();
            objAddressField.Add(@"BCC");
            objAddressField.Add(@"CC");
            objAddressField.Add(@"Recipients");
            objAddressField.Add(@"SenderEmailAddress");
            objAddressField.Add(@"SentOnBehalfOfEmailAddress");
            objAddressField.Add(@"To");
            return objAddressField;
        }
        /// <summary>
        /// Splits on ";" and drops empty entries, so "a@b;;c" yields two entries. It rebuilds the
        /// list with a trailing ";" after each entry, and Both is handled like Suffix here.
        /// </summary>
        private string getAddressValue(string p_Address, string p_demoText, DemoPostion p_TextPostion)
        {
            string objAddress = string.Empty;
            string strTempAdress = string.Empty;
            int intIndex = 0;
            int intLength = 0;
            string strTemp = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(p_Address))
                {
                    string[] strValue = p_Address.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    intLength = strValue.Length;
                    for (int intAdIndex = 0; intAdIndex < intLength; intAdIndex++)
                    {
                        strTemp = string.Empty;
                        objAddress = strValue[intAdIndex];
                        // Only the first '@' is used as the split point between the local part and
                        // the domain.
                        if (objAddress.Contains(@"@"))
                        {
                            intIndex = objAddress.IndexOf('@');
                            if (p_TextPostion == DemoPostion.Prefix)
                            {
                                strTemp = objAddress.Substring(intIndex);
                                objAddress = p_demoText + strTemp;
                            }
                            else
                            {
                                strTemp = objAddress.Remove(intIndex);
                                objAddress = strTemp + @"@" + p_demoText + @".com";
                            }
                            strTempAdress = strTempAdress + objAddress + @";";
                        }
                        else
                        {
                            if (p_TextPostion == DemoPostion.Prefix)
                            {
                                // An entry without '@', such as a display name "Jo", just gets the
                                // text attached: "DEMOJo;" for Prefix.
                                strTemp = p_demoText + objAddress + @";";
                            }
                            else
                            {
                                strTemp = objAddress + p_demoText + @";";
                            }
                            strTempAdress = strTempAdress + strTemp;
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "getAddressValue", objException);
            }
            return strTempAdress;
        }
    }
}

using System;
using System.IO;
using System.Xml;

namespace TORTEZA.MailExaminerCommon
{
    /// <summary>
    /// Checks the licence file of the Aspose.Email library that the MSG writer ships with.
    /// The file's signature is Aspose's and cannot be checked here: what can be checked is checked.
    /// </summary>
    class FileProtection
    {
        /// <summary>
        /// True when the licence file exists, can be read and is not empty, and, when it is an Aspose licence
        /// in XML form, holds the licence data and its signature.
        /// </summary>
        public bool IsValidAsposeLicense(string p_strLicensePath)
        {
            if (string.IsNullOrEmpty(p_strLicensePath) || !File.Exists(p_strLicensePath))
            {
                return false;
            }
            // Throws, rather than returning false, when the file exists but cannot be read.
            byte[] arrLicense = File.ReadAllBytes(p_strLicensePath);
            if (arrLicense.Length == 0)
            {
                return false;
            }
            XmlDocument objLicense = new XmlDocument();
            // With no resolver, DTDs and external entities named in the file are not fetched while
            // loading.
            objLicense.XmlResolver = null;
            try
            {
                using (MemoryStream objStream = new MemoryStream(arrLicense))
                {
                    objLicense.Load(objStream);
                }
            }
            catch (XmlException)
            {
                // Not XML: the licence is kept in an encoded form, which only the library reads.
                return true;
            }
            XmlElement objRoot = objLicense.DocumentElement;
            // Names are case-sensitive, and Data and Signature must be direct children of the
            // root. Data needs at least one child node, and a whitespace-only Signature fails.
            if (objRoot == null || objRoot.Name != "License")
            {
                return false;
            }
            XmlNode objData = objRoot.SelectSingleNode("Data");
            XmlNode objSignature = objRoot.SelectSingleNode("Signature");
            return objData != null && objData.HasChildNodes && objSignature != null && !string.IsNullOrEmpty(objSignature.InnerText.Trim());
        }
    }
}

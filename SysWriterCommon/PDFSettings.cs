using System;

namespace TORTEZA.Writer.SysWriterCommon
{
    /// <summary>
    /// Contains User Specified Settings for Converting Messaging Items to PDF.
    /// </summary>
    [Serializable()]
    public class PDFSettings
    {
        #region Public Member Variable
        /// <summary>
        /// PDF Paper Orientation.
        /// </summary>
        public string Paper_Orientation;

        /// <summary>
        /// PDF Paper Size.
        /// </summary>
        public string Paper_Size;

        /// <summary>
        /// Top Margin in PDF.
        /// </summary>
        public string Top_Margin;

        /// <summary>
        /// Bottom Margin in PDF.
        /// </summary>
        public string Bottom_Margin;

        /// <summary>
        /// Left Margin in PDF.
        /// </summary>
        public string Left_Margin;

        /// <summary>
        /// Right Margin in PDF.
        /// </summary>
        public string Right_Margin;

        /// <summary>
        /// Indicates whether to Append attachments Pdf in PDF File.
        /// </summary>
        public bool AppendAttachtoPdf;

        /// <summary>
        /// Indicate whether to separately Save Attachement which is not Supported to conver to PDF Indivitually.
        /// </summary>
        public bool SaveAttachNativeFormat;
        #endregion
        
        #region Constructor
        /// <summary>
        /// Initialize the Instance.
        /// </summary>
        public PDFSettings()
        {
            // Every string starts empty rather than null, so it can be compared to string.Empty
            // without a null check. Margins and sizes are kept as strings, and no unit or format
            // is checked here. Both flags start false, so attachments are neither appended nor
            // saved separately unless set.
            Paper_Orientation = string.Empty;
            Paper_Size = string.Empty;
            Top_Margin = string.Empty;
            Bottom_Margin = string.Empty;
            Left_Margin = string.Empty;
            Right_Margin = string.Empty;
            AppendAttachtoPdf = false;
            SaveAttachNativeFormat = false;
        }
        #endregion
    }
}

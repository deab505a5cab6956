/*
 * Carries a flat set of public, mutable settings that callers fill and read directly, with no
 * validation or defaults beyond null, so each value stays null until assigned.
 */
namespace TORTEZA.OAuthWebMailReader
{
    class CredentailsParms
    {
        public string Domain = null;
        public string ConsumerKey = null;
        public string ConsumerSecretKey = null;
        public string AdminID = null;
        public string AdminPassword = null;
        public string DestPath = null;
        public string TempPath = null;
        public string ExportFormat = null;
        public string PresentationFormat = null;
        public string PDFFormat = null;
        public string DrawingFormat = null;
        public string SpreadsheetFormat = null;
        public string DocumentFormat = null;
        /// <summary>
        /// Unlike the string fields, this holds a MailExaminerCommon.DocumentFormat object and also
        /// starts null.
        /// </summary>
        public MailExaminerCommon.DocumentFormat DocumentTypeFormat = null;

    }
}

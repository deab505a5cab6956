/*
 * Option bag for creating a writer; only SizeLimit goes through a property, and it stores any
 * long, zero or negative included, without checks.
 */
using System;

namespace TORTEZA.Writer.SysWriterCommon
{
    /// <summary>
    /// CreateWriterParams Parameters: Used in Create Options
    /// </summary>
    public class CreateWriterParams
    {
        public string p_strPath;
        public string Lic_FilePath;
        public Mode objMode;
        public string FilePassword=null;
        private long longSizeLimit;
        public long SizeLimit
        {
            get { return longSizeLimit; }
            set { longSizeLimit = value; }
        }
        public bool IsHtml = false;
        public Version objVersion;
        /// <summary>
        /// Left unset, this field is zero, which is both PST_ASPOSE_WRITER and its alias None.
        /// </summary>
        public WriterSubTypes objWriterSubTypes;
    }
}

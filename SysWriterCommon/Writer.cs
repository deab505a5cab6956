using System;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using Logger;
using Chilkat;
using System.IO;

namespace TORTEZA.Writer.SysWriterCommon
{
    #region enum Version
    /// <summary>
    /// Indicates Back end dependacy for X500 Format Writer.
    /// </summary>
    public enum Version
    {
        /// <summary>
        /// Indicated Lotus Notes v.8.5
        /// </summary>
        LN8_5 = 1,       
    }
    #endregion

    #region enum Mode
    /// <summary>
    /// Indicates whether to create a Fresh File for Creation or Appned to an Existing File
    /// </summary>
    public enum Mode
    {
        /// <summary>
        /// CREATE is 0, so an unset Mode means create.
        /// </summary>
        CREATE = 0,
        create = CREATE,
        APPEND = 1,
        append = APPEND
    }
    #endregion

    #region enum DemoPostion
    public enum DemoPostion
    {
        /// <summary>
        /// RIGHT shares Suffix's value.
        /// </summary>
        Suffix,
        Prefix,
        Both,
        RIGHT = Suffix
    }
    #endregion

    #region enum WriterSubTypes
    /// <summary>
    /// Writer subtype enum.
    /// </summary>
    public enum WriterSubTypes
    {
        PST_ASPOSE_WRITER,
        PST_REDEMPTION_WRITER,
        MSG_ASPOSE_WRITER,
        MSG_MAILB_WRITER,
        /// <summary>
        /// Aspose is the MSG Aspose writer, not the PST one.
        /// </summary>
        Aspose = MSG_ASPOSE_WRITER,
        None = PST_ASPOSE_WRITER // the value of a CreateWriterParams whose caller chose no sub type
    }
    #endregion

}

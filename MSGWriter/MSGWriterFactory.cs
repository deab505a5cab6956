/*
 * Chooses which MSG writer implementation to build from the requested writer subtype. It records
 * the choice in the shared static MessageClass.m_objWrite_Msg_As before constructing the writer,
 * so code that reads that field sees which path is in use.
 */
using System;
using System.Windows.Forms;

using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;

namespace MSGWriter
{
    class MSGWriterFactory : IWriterFactory
    {
        /// <summary>
        /// Returns null when an exception occurs, for example when p_objCreateParam is null. A
        /// failed license check in the Aspose writer does not count, because that constructor
        /// catches its own errors.
        /// </summary>
        public override IWriter CreateInstance(CreateWriterParams p_objCreateParam)
        {
            string m_strFxName = "CreateInstance";
            MSGWriter objMSGWriter = null;
            try
            {
                switch (p_objCreateParam.objWriterSubTypes)
                {
                    // The Aspose and None subtypes both select the Aspose-based writer, so None is
                    // handled as Aspose.
                    case WriterSubTypes.Aspose:
                    case WriterSubTypes.None:
                        {
                            MessageClass.ObjLogger.Error(" In Aspose writer");
                            // The global mode is set before the constructor runs, so it is changed
                            // even if construction later fails.
                            MessageClass.m_objWrite_Msg_As = MessageClass.WRITE_MSG_FROM.WRITE_FROM_ASPOSE;
                            objMSGWriter = new MSGManagerForAspose(p_objCreateParam.p_strPath);
                        }
                        break;
                    default:
                        {
                            // Every other subtype uses MSGManager and switches the shared mode to
                            // WRITE_FROM_MAILB.
                            MessageClass.m_objWrite_Msg_As = MessageClass.WRITE_MSG_FROM.WRITE_FROM_MAILB;
                          
                            objMSGWriter = new MSGManager(p_objCreateParam.p_strPath);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("MSGWriterFactory" + "->" + m_strFxName
                         + " :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                p_objCreateParam = null;
            }
            return objMSGWriter;
        }
    }
}

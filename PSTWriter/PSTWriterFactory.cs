using TORTEZA.Writer;

namespace PSTWriter
{
    /// <summary>
    /// //PST factory class who inheritted in writer factory
    /// </summary>
    public class PSTWriterFactory : IWriterFactory
    {
        public override IWriter CreateInstance(TORTEZA.Writer.SysWriterCommon.CreateWriterParams p_objCreateParam)
        {
            // The parameters only go to the constructor. Every writer made here is a
            // RedemptionWriter.
            return new RedemptionWriter(p_objCreateParam);
        }
    }
}

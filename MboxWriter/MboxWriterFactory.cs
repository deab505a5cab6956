using TORTEZA.Writer;

namespace TORTEZA.MboxWriter
{
    /// <summary>
    /// //Mbox factory class who inheritted in writer factory
    /// </summary>
    public class MboxWriterFactory : IWriterFactory
    {
        /// <summary>
        /// Each call builds a fresh MboxWriterExecution from the given parameters.
        /// </summary>
        public override IWriter CreateInstance(Writer.SysWriterCommon.CreateWriterParams p_objCreateParam)
        {
            return new MboxWriterExecution(p_objCreateParam);
        }
    }
}

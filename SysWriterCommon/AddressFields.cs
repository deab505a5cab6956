/*
 * Declares an empty internal class that has no members and no behavior.
 */
namespace TORTEZA.Writer.SysWriterCommon
{
    internal class AddressFields
    {
    }
}

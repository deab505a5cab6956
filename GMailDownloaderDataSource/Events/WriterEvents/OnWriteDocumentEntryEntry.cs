/*
 * Declares an empty internal class with no members or behavior.
 */
namespace GoogleMailDownloaderDataSource.Events.WriterEvents
{
    class OnWriteDocumentEntryEntry
    {
    }
}

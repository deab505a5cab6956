/*
 * Holds one mail attachment's name, id, extension, bytes, size and header as plain public fields.
 */
namespace GoogleMailDownloaderDataSource.Classes
{
  class Attachment
  {
    public string m_AttachmentFileName = string.Empty;
    public string m_AttachmentId = string.Empty;
    public string m_AttachmentExtension = string.Empty;
    /// <summary>
    /// Starts null, and m_AttachmentSize is set separately rather than computed from this array.
    /// </summary>
    public byte[] m_AttachmentData = null;
    public int m_AttachmentSize = 0;
    public string m_AttachmentHeader = null;
  }
}

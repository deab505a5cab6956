using TORTEZA.SysMessagingItems;
using System;
using System.Runtime.CompilerServices;

namespace TORTEZA.WebMailReader
{
  /// <summary>
  /// Marked serializable, so every field type, including FolderID, must itself be serializable or
  /// serialization throws.
  /// </summary>
  [Serializable]
  internal class ImproperMailInfo
  {
    internal string EMLPath;
    internal string Subject;
    internal string UID;
    internal string FolderName;
    internal string FolderPath;
    internal FolderID FolderId;
    internal bool Unread;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ImproperMailInfo()
    {
      this.Unread = false;
    }
  }
}

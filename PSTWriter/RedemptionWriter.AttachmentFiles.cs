/*
 * Writes an attachment's bytes to a Temp folder beside the running assembly and returns the
 * written file's path. If anything fails, it logs the error and returns the caller's path
 * unchanged.
 */
namespace PSTWriter
{
    using System;
    using System.Reflection;
    using System.IO;
    using TORTEZA.SysMessagingItems;
    using Redemption;
    using System.Diagnostics;
    using Logger;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Class to write messages to PST.
    /// </summary>
    public partial class RedemptionWriter : PSTWriter
    {
        /// <summary>
        ///  method to save the attachment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string SaveAttachToFile(string attachSavePath, TORTEZA.SysMessagingItems.Attachment attach)
        {
            string savePath = string.Empty;
            string dispName = string.Empty;
            try
            {
                savePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                savePath = Path.Combine(savePath, "Temp");

                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                // FileName takes precedence over DisplayName.
                if (!string.IsNullOrEmpty(attach.FileName))
                {
                    dispName = attach.FileName;
                }
                else if (!string.IsNullOrEmpty(attach.DisplayName))
                {
                    dispName = attach.DisplayName;
                }

                // GetFileName strips any directory part, so "..\sub\a.txt" becomes "a.txt".
                string targetPath = Path.Combine(savePath, Path.GetFileName(dispName));
                // This confirms that the resolved file's parent is exactly the Temp folder,
                // ignoring case.
                if (!string.Equals(Path.GetDirectoryName(Path.GetFullPath(targetPath)), Path.GetFullPath(savePath), StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Attachment name does not resolve to a file in the temporary folder: " + dispName);
                }

                // The parameter is replaced only after the check passes, so an earlier failure
                // returns the caller's value.
                attachSavePath = targetPath;

                // An existing file with the same name is overwritten.
                File.WriteAllBytes(attachSavePath, attach.AsArray);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so callers must check the returned path.
                m_objLogFile.LogInformation(ex.Message);
                m_objLogFile.LogInformation(ex.StackTrace);
            }
            return attachSavePath;
        }
    }
}

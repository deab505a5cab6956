using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using TORTEZA.Writer;

namespace TORTEZA.MboxWriter
{
    /// <summary>The MBOX writer's base: the writer contract with its events.</summary>
    public abstract class MboxWriter : WriterBase
    {
    }

    /// <summary>Opens a file through the Windows API, for paths too long for the framework's file streams.</summary>
    internal static class FilePathCreation
    {
        [Flags]
        public enum EFileAccess : uint
        {
            GenericWrite = 0x40000000
        }

        [Flags]
        public enum EFileShare : uint
        {
            None = 0
        }

        public enum ECreationDisposition : uint
        {
            CreateAlways = 2,
            OpenAlways = 4
        }

        [Flags]
        public enum EFileAttributes : uint
        {
            Normal = 0x80
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern SafeFileHandle CreateFile(string lpFileName, EFileAccess dwDesiredAccess, EFileShare dwShareMode, IntPtr lpSecurityAttributes,
                                                       ECreationDisposition dwCreationDisposition, EFileAttributes dwFlagsAndAttributes, IntPtr hTemplateFile);
    }
}

/*
 * Declares the kernel32 FindFirstFileW, FindNextFileW and FindClose calls, their marshalled
 * record, and a handle type that closes itself. FindFirstFile returns a handle and the first
 * record, FindNextFile fills the same record object with the next one, and disposing the handle
 * calls FindClose.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace SecurOs.Common
{
    /// <summary>
    /// kernel32: the list of named pipes (\\.\pipe\*)
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Sequential Unicode layout keeps the fields in the order and width of WIN32_FIND_DATAW,
        /// so the field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal class Win32FindData
        {
            public uint dwFileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;
            /// <summary>
            /// 260 characters is MAX_PATH, the fixed name buffer of the native record.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        /// <summary>
        /// Both 0 and -1 count as invalid, so the -1 that FindFirstFile returns on failure is never
        /// passed to FindClose.
        /// </summary>
        internal sealed class SafeFindHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            /// <summary>
            /// Private because the marshaller creates the instance itself.
            /// </summary>
            private SafeFindHandle() : base(true)
            {
            }

            protected override bool ReleaseHandle() => FindClose(handle);
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why no handle or no next entry was
        /// returned.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "FindFirstFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeFindHandle FindFirstFile(string lpFileName, [In, Out] Win32FindData lpFindFileData);

        [DllImport("kernel32", EntryPoint = "FindNextFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool FindNextFile(SafeFindHandle hFindFile, [In, Out] Win32FindData lpFindFileData);

        /// <summary>
        /// Private, so a search handle is closed only through SafeFindHandle.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FindClose(IntPtr hFindFile);
    }
}

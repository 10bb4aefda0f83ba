using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GarvoNia.Common
{
    /// <summary>
    /// The user32, gdi32 and shell32 calls the application and its plug-ins make.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// CSIDL folder ids for SHGetFolderPath.
        /// </summary>
        public enum SHGetFolder
        {
            CSIDL_COMMON_DOCUMENTS = 0x2E,
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool AppendMenu(IntPtr hMenu, uint uFlags, int uIDNewItem, string lpNewItem);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Fills pszPath (at least 260 characters) with the folder's path; returns 0 on success.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern int SHGetFolderPath(IntPtr hwndOwner, SHGetFolder nFolder, IntPtr hToken, uint dwFlags, StringBuilder pszPath);
    }
}

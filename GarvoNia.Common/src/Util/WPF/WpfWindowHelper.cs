using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace GarvoNia.Common.Util.WPF
{
    /// <summary>
    /// This class provides a static class of helper methods for a WPF Window.
    /// </summary>
    public static class WpfWindowHelper
    {
        #region contants
        // Window style index from winuser.h
        public const int GWL_STYLE = -16;

        // window style winuser.h [WS_SYSMENU]
        public const int WS_SYSMENU = 0x00080000;
        #endregion

        #region native methods
        [DllImport("user32.dll")]
        public static extern uint GetWindowLong(IntPtr hwnd, int index);
        [DllImport("user32.dll")]
        public static extern uint SetWindowLong(IntPtr hwnd, int index, uint newStyle);

        /// <summary>
        /// Style bits changed through SetWindowLong are cached by Windows until SetWindowPos is
        /// called with SWP_FRAMECHANGED, so the frame may keep its old look until it is redrawn.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter,
            int x, int y, int width, int height, uint flags);
        #endregion

        #region Control Box helpers
        /// <summary>Hides the System Menu on the Upper Left of the window.</summary>
        public static void HideSysMenu(this Window w)
        {
            // The handle is zero until the window has been shown or its source initialized, so
            // calling this earlier changes no window.
            IntPtr windowHandle = new WindowInteropHelper(w).Handle;
            uint currStyle = GetWindowLong(windowHandle, GWL_STYLE);
            // using the one's complement of the flag we want removed
            // and doing a bitwise-AND to turn off the flag
            currStyle &= ~(uint)WS_SYSMENU;
            // now set it permanently
            SetWindowLong(windowHandle, GWL_STYLE, currStyle);
        }
        #endregion
    }
}
